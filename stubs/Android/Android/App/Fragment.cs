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
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentHostManager Host;
        internal FragmentManager(FragmentHostManager host) { Host = host; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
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

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", fragment, containerViewId, null);
        /// <summary>
        /// Always returns 0 in this stub. Android returns the back-stack entry id only after
        /// AddToBackStack, and otherwise a negative number.
        /// </summary>
        public int Commit() { host.Commit(Record, false); return 0; }
    }

    public enum DialogFragmentStyle
    {
        NoTitle = 1,
    }

    public partial class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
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
        /// <summary>
        /// Always gives a new empty SearchableInfo in this stub. Android gives null when the
        /// component declares no searchable metadata.
        /// </summary>
        public SearchableInfo GetSearchableInfo(ComponentName componentName) => new SearchableInfo();
    }

    public partial class SearchableInfo : Java.Lang.Object
    {
    }

    /// <summary>Base of the app's services (Firebase's messaging service among them).</summary>
    public abstract partial class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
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
