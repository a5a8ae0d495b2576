// Stand-in for AndroidX.Fragment.App (Fragment, FragmentActivity, FragmentManager, FragmentTransaction, DialogFragment);
// the engine is shared with Android.App's fragments (Host/UiFragments.cs).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace AndroidX.Fragment.App
{
    public partial class Fragment : HostFragment
    {
        internal override bool IsSupport => true;

        public FragmentActivity Activity => HostActivity as FragmentActivity;
        public FragmentManager FragmentManager => Manager == null ? null : new FragmentManager(Manager);
        public FragmentManager ChildFragmentManager => new FragmentManager(ChildHost);
    }

    public partial class FragmentActivity : Android.App.Activity
    {
        readonly FragmentManager support;

        public FragmentActivity()
        {
            support = new FragmentManager(new FragmentHostManager(this, null, true));
            LayoutInflater.SupportManager = support.Host;
        }

        public FragmentManager SupportFragmentManager => support;

        internal override IEnumerable<FragmentHostManager> FragmentHosts
        {
            get
            {
                foreach (var m in base.FragmentHosts) yield return m;
                yield return support.Host;
            }
        }

        public override void OnBackPressed()
        {
            if (support.Host.PopBackStackImmediate()) return;
            base.OnBackPressed();
        }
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

        public FragmentTransaction Add(Fragment fragment, string tag) => Op("add", fragment, 0, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", fragment, containerViewId, null);
        public FragmentTransaction Remove(Fragment fragment) => Op("remove", fragment, 0, null);
        public FragmentTransaction AddToBackStack(string name) { Record.AddToBackStack = true; Record.Name = name; return this; }
        /// <summary>
        /// This stub always returns 0 and has no check against a second Commit of the same
        /// transaction. AndroidX returns the new back-stack entry's id after AddToBackStack and a
        /// negative number otherwise, and it throws IllegalStateException when a transaction is
        /// committed twice.
        /// </summary>
        public int Commit() { host.Commit(Record, false); return 0; }
        public int CommitAllowingStateLoss() { host.Commit(Record, false); return 0; }
    }

    public partial class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        internal int Style;

        /// <summary>
        /// This stub ignores the theme argument. AndroidX keeps it and builds the dialog with that
        /// theme, where 0 means the default theme.
        /// </summary>
        public void SetStyle(int style, int theme) => Style = style;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        public virtual void Dismiss() => DialogFragments.Dismiss(this, Manager);
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual void OnCancel(IDialogInterface dialog) { }

        internal override bool UsesDialog => ShowsDialog && ContainerId == 0;
        internal override void CreateDialog(Bundle b) { Dialog = DialogFragments.Create(this, OnCreateDialog(b), Cancelable, () => OnDismiss(Dialog), () => OnCancel(Dialog)); }
        internal override void SetDialogContent(View v) => Dialog?.SetContentView(v);
        internal override void ShowDialog() { if (UsesDialog) Dialog?.Show(); }
        internal override void CloseDialog() => DialogFragments.Close(Dialog);
    }
}
