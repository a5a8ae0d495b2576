// Stand-in for Android.App.Fragment, FragmentManager, FragmentTransaction and DialogFragment of Mono.Android (the
// framework fragments; the engine is shared with AndroidX's, Host/UiFragments.cs).
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace Android.App
{
    public partial class Fragment : HostFragment
    {
        internal override bool IsSupport => false;

        public Activity Activity => HostActivity;
        public FragmentManager FragmentManager => Manager == null ? null : new FragmentManager(Manager);
        public FragmentManager ChildFragmentManager => new FragmentManager(ChildHost);
        public Fragment ParentFragment => Manager?.Parent as Fragment;
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentHostManager Host;
        internal FragmentManager(FragmentHostManager host) { Host = host; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
        public Fragment FindFragmentById(int id) => Host.FindById(id) as Fragment;
        public Fragment FindFragmentByTag(string tag) => Host.FindByTag(tag) as Fragment;
        public int BackStackEntryCount => Host.BackStack.Count;
        public void PopBackStack() => Host.PopBackStack();
        public bool PopBackStackImmediate() => Host.PopBackStackImmediate();
        public bool ExecutePendingTransactions() => true;
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentHostManager host;
        internal readonly BackStackRecord Record = new BackStackRecord();
        internal FragmentTransaction(FragmentHostManager host) { this.host = host; }

        FragmentTransaction Op(string kind, HostFragment f, int container, string tag)
        {
            Record.Ops.Add(new FragmentOp { Kind = kind, Fragment = f, ContainerId = container, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op("add", fragment, containerViewId, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op("add", fragment, containerViewId, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op("add", fragment, 0, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", fragment, containerViewId, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op("replace", fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op("remove", fragment, 0, null);
        public FragmentTransaction Hide(Fragment fragment) => Op("hide", fragment, 0, null);
        public FragmentTransaction Show(Fragment fragment) => Op("show", fragment, 0, null);
        public FragmentTransaction AddToBackStack(string name) { Record.AddToBackStack = true; Record.Name = name; return this; }
        public FragmentTransaction SetTransition(int transit) => this;
        public int Commit() { host.Commit(Record, false); return 0; }
        public int CommitAllowingStateLoss() { host.Commit(Record, false); return 0; }
        public void CommitNow() => host.Commit(Record, true);
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    public partial class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        internal int Style;

        public void SetStyle(int style, int theme) => Style = style;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        public virtual void Dismiss() => DialogFragments.Dismiss(this, Manager);
        public virtual void DismissAllowingStateLoss() => Dismiss();
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual void OnCancel(IDialogInterface dialog) { }

        internal override bool UsesDialog => ShowsDialog && ContainerId == 0;
        internal override void CreateDialog(Bundle b) { Dialog = DialogFragments.Create(this, OnCreateDialog(b), Cancelable, () => OnDismiss(Dialog), () => OnCancel(Dialog)); }
        internal override void SetDialogContent(View v) => Dialog?.SetContentView(v);
        internal override void ShowDialog() { if (UsesDialog) Dialog?.Show(); }
        internal override void CloseDialog() => DialogFragments.Close(Dialog);
    }

    public partial class SearchManager : Java.Lang.Object
    {
        internal static readonly SearchManager Instance = new SearchManager();
        public SearchableInfo GetSearchableInfo(ComponentName componentName) => new SearchableInfo();
    }

    public partial class SearchableInfo : Java.Lang.Object
    {
    }

    /// <summary>Base of the app's services (Firebase's messaging service among them).</summary>
    public abstract partial class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual IBinder OnBind(Intent intent) => null;
        public void StopSelf() { }
    }
}

namespace AndroidHost
{
    using Android.App;

    /// <summary>What both DialogFragment classes do with their dialog.</summary>
    internal static class DialogFragments
    {
        public static Dialog Create(HostFragment f, Dialog d, bool cancelable, Action onDismiss, Action onCancel)
        {
            d.SetCancelable(cancelable);
            d.OwnerFragment = f;
            d.DismissEvent += (s, e) =>
            {
                onDismiss();
                if (f.Manager != null && !f.Removing) Dismiss(f, f.Manager);
            };
            d.CancelEvent += (s, e) => onCancel();
            return d;
        }

        public static void Close(Dialog d)
        {
            if (d != null && d.IsShowing) d.DismissQuietly();
        }

        /// <summary>Removes the dialog fragment (popping its back-stack entry when it was shown with one).</summary>
        public static void Dismiss(HostFragment f, FragmentHostManager manager)
        {
            if (manager == null) return;
            var entry = manager.BackStack.LastOrDefault(r => r.Ops.Any(o => o.Fragment == f));
            if (entry != null)
            {
                while (manager.BackStack.Count > 0 && manager.BackStack.Contains(entry))
                    manager.PopBackStackImmediate();
            }
            else
            {
                var rec = new BackStackRecord();
                rec.Ops.Add(new FragmentOp { Kind = "remove", Fragment = f });
                manager.Commit(rec, true);
            }
        }
    }
}
