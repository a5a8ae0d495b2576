// Part of the stand-in Android host: fragments (AndroidX and Android.App share this engine): managers, transactions that
// run on the UI thread's next turn, the back stack, lifecycle states, fragments declared in layouts, dialog fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    /// <summary>What Android.App.Fragment and AndroidX's Fragment have in common: their lifecycle and state.</summary>
    public abstract partial class HostFragment : Java.Lang.Object
    {
        internal int State;
        internal FragmentHostManager Manager;
        internal FragmentHostManager Children;
        internal int ContainerId;
        internal bool FromLayout;
        internal bool ViewMade;
        internal bool Removing;
        internal abstract bool IsSupport { get; }

        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public View View { get; internal set; }
        public bool IsHidden { get; internal set; }

        bool hasOptionsMenu;
        public bool HasOptionsMenu
        {
            get => hasOptionsMenu;
            set { hasOptionsMenu = value; if (HostActivity != null) HostActivity.MenuValid = false; }
        }

        internal Activity HostActivity => Manager?.Activity;
        public Context Context => HostActivity;
        public Resources Resources
        {
            get
            {
                if (HostActivity == null) throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to a context.");
                return HostActivity.Resources;
            }
        }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnHiddenChanged(bool hidden) { }

        public void StartActivity(Intent intent) => Host.StartActivity(HostActivity ?? throw new Java.Lang.IllegalStateException("Fragment not attached to Activity"), intent, -1);

        /// <summary>The inflater given to OnCreateView: its &lt;fragment&gt; elements become this fragment's children.</summary>
        internal LayoutInflater MakeInflater()
        {
            var i = new LayoutInflater(HostActivity);
            if (IsSupport) i.SupportManager = ChildHost; else i.AppManager = ChildHost;
            if (i.SupportManager == null) i.SupportManager = HostActivity.FragmentHosts.FirstOrDefault(m => m.Support);
            if (i.AppManager == null) i.AppManager = HostActivity.FragmentHosts.FirstOrDefault(m => !m.Support);
            return i;
        }

        internal FragmentHostManager ChildHost => Children ?? (Children = new FragmentHostManager(null, this, IsSupport));

        // dialog fragments
        internal virtual void CreateDialog(Bundle b) { }
        internal virtual void ShowDialog() { }
        internal virtual void CloseDialog() { }
        internal virtual void SetDialogContent(View v) { }
        internal virtual bool UsesDialog => false;

        public override string ToString() => GetType().Name + "{" + (Id != 0 ? Host.IdName(Id) : "") + (Tag != null ? " " + Tag : "") + "}";
    }

    internal sealed class FragmentOp
    {
        public string Kind;
        public HostFragment Fragment;
        public int ContainerId;
        public string Tag;
        public List<HostFragment> Removed = new List<HostFragment>();
    }

    internal sealed class BackStackRecord
    {
        public readonly List<FragmentOp> Ops = new List<FragmentOp>();
        public bool AddToBackStack;
        public string Name;
        public bool Committed;
    }

    /// <summary>One fragment manager: an activity's (Android.App or AndroidX) or a fragment's child manager.</summary>
    internal sealed class FragmentHostManager
    {
        readonly Activity activity;
        internal readonly HostFragment Parent;
        internal readonly bool Support;
        internal readonly List<HostFragment> Added = new List<HostFragment>();
        internal readonly List<BackStackRecord> BackStack = new List<BackStackRecord>();

        public FragmentHostManager(Activity activity, HostFragment parent, bool support)
        {
            this.activity = activity;
            Parent = parent;
            Support = support;
        }

        public Activity Activity => activity ?? Parent?.HostActivity;

        int CurrentState => Parent != null ? Math.Min(Parent.State, Parent.ViewMade ? 4 : 1) : activity.State;

        public HostFragment FindById(int id) =>
            Enumerable.Reverse(Added).FirstOrDefault(f => f.Id == id) ?? Added.Select(f => f.Children?.FindById(id)).FirstOrDefault(f => f != null);

        public HostFragment FindByTag(string tag) => tag == null ? null : Enumerable.Reverse(Added).FirstOrDefault(f => f.Tag == tag);

        public void Commit(BackStackRecord rec, bool now)
        {
            // Only a repeated commit is refused here. Android's commit also throws
            // IllegalStateException once the activity has saved its state, and this stub makes no
            // such check.
            if (rec.Committed) throw new Java.Lang.IllegalStateException("commit already called");
            rec.Committed = true;
            if (now) Execute(rec);
            else Host.Post(() => Execute(rec));
        }

        void Execute(BackStackRecord rec)
        {
            if (Activity == null || Activity.IsDestroyed) return;
            foreach (var op in rec.Ops)
            {
                switch (op.Kind)
                {
                    case "add":
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case "replace":
                        op.Removed.Clear();
                        foreach (var old in Added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                        {
                            op.Removed.Add(old);
                            RemoveFragment(old);
                        }
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case "remove":
                        RemoveFragment(op.Fragment);
                        break;
                    case "hide":
                        op.Fragment.IsHidden = true;
                        if (op.Fragment.View != null) op.Fragment.View.Visibility = ViewStates.Gone;
                        op.Fragment.OnHiddenChanged(true);
                        break;
                    case "show":
                        op.Fragment.IsHidden = false;
                        if (op.Fragment.View != null) op.Fragment.View.Visibility = ViewStates.Visible;
                        op.Fragment.OnHiddenChanged(false);
                        break;
                }
            }
            if (rec.AddToBackStack) BackStack.Add(rec);
            Activity.MenuValid = false;
        }

        /// <summary>Undoes the last transaction put on the back stack.</summary>
        public bool PopBackStackImmediate()
        {
            if (BackStack.Count == 0) return false;
            var rec = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            foreach (var op in Enumerable.Reverse(rec.Ops))
            {
                switch (op.Kind)
                {
                    case "add": RemoveFragment(op.Fragment); break;
                    case "replace":
                        RemoveFragment(op.Fragment);
                        foreach (var old in op.Removed) AddFragment(old, old.ContainerId, old.Tag);
                        break;
                    case "remove": AddFragment(op.Fragment, op.ContainerId != 0 ? op.ContainerId : op.Fragment.ContainerId, op.Fragment.Tag); break;
                    // Popping a hide or show only flips visibility and never calls
                    // OnHiddenChanged. Android dispatches OnHiddenChanged on a pop just as it does
                    // on a commit.
                    case "hide": op.Fragment.IsHidden = false; if (op.Fragment.View != null) op.Fragment.View.Visibility = ViewStates.Visible; break;
                    case "show": op.Fragment.IsHidden = true; if (op.Fragment.View != null) op.Fragment.View.Visibility = ViewStates.Gone; break;
                }
            }
            Activity.MenuValid = false;
            return true;
        }

        public void PopBackStack() => Host.Post(() => PopBackStackImmediate());

        void AddFragment(HostFragment f, int containerId, string tag)
        {
            if (Added.Contains(f)) return;
            f.Manager = this;
            f.Removing = false;
            f.ContainerId = containerId;
            if (containerId != 0) f.Id = containerId;
            if (tag != null) f.Tag = tag;
            Added.Add(f);
            MoveTo(f, CurrentState);
        }

        void RemoveFragment(HostFragment f)
        {
            if (!Added.Contains(f)) return;
            f.Removing = true;
            MoveTo(f, 0);
            Added.Remove(f);
            f.Manager = null;
            f.Removing = false;
        }

        public void DispatchState()
        {
            foreach (var f in Added.ToList())
                MoveTo(f, CurrentState);
        }

        ViewGroup ContainerFor(HostFragment f)
        {
            if (f.ContainerId == 0) return null;
            var root = Parent != null ? Parent.View : Activity.Decor;
            return root?.FindViewById(f.ContainerId) as ViewGroup;
        }

        /// <summary>Moves the fragment up or down Android's states: 0 none, 1 created, 2 view and activity created, 3 started, 4 resumed.</summary>
        internal void MoveTo(HostFragment f, int target)
        {
            var act = Activity;
            while (f.State < target)
            {
                switch (f.State)
                {
                    case 0:
                        f.OnAttach(act);
                        // OnCreate, and OnActivityCreated below, always get a null bundle. Android
                        // passes the saved state when a fragment is recreated.
                        f.OnCreate(null);
                        f.State = 1;
                        break;
                    case 1:
                        if (!f.ViewMade)
                            MakeView(f, ContainerFor(f));
                        f.OnActivityCreated(null);
                        f.State = 2;
                        f.Children?.DispatchState();
                        break;
                    case 2:
                        f.OnStart();
                        f.State = 3;
                        f.ShowDialog();
                        f.Children?.DispatchState();
                        break;
                    case 3:
                        f.OnResume();
                        f.State = 4;
                        f.Children?.DispatchState();
                        break;
                }
                if (f.Manager != this) return;
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case 4:
                        f.State = 3;
                        f.Children?.DispatchState();
                        f.OnPause();
                        break;
                    case 3:
                        f.State = 2;
                        f.Children?.DispatchState();
                        f.OnStop();
                        break;
                    case 2:
                        f.State = 1;
                        f.Children?.DispatchState();
                        f.OnDestroyView();
                        f.CloseDialog();
                        if (f.View?.Parent is ViewGroup p) p.RemoveView(f.View);
                        f.View = null;
                        f.ViewMade = false;
                        break;
                    case 1:
                        f.State = 0;
                        if (f.Children != null)
                            foreach (var c in f.Children.Added.ToList()) f.Children.RemoveFragment(c);
                        f.OnDestroy();
                        f.OnDetach();
                        break;
                }
            }
        }

        void MakeView(HostFragment f, ViewGroup container)
        {
            if (f.UsesDialog) f.CreateDialog(null);
            var view = f.OnCreateView(f.MakeInflater(), container, null);
            f.ViewMade = true;
            f.View = view;
            if (view != null)
            {
                if (f.UsesDialog) f.SetDialogContent(view);
                else if (container != null)
                {
                    if (view.Parent is ViewGroup old) old.RemoveView(view);
                    container.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                }
                f.OnViewCreated(view, null);
            }
        }

        /// <summary>A &lt;fragment class="..."&gt; element of a layout: made, added to this manager and given its view at once.</summary>
        internal static View InflateFragment(LayoutInflater inflater, XmlAttributeSet a, ViewGroup parent)
        {
            var className = a.Get("name") ?? a.Get("class");
            // Class names are matched ignoring case, with an optional "com." prefix, and failing
            // that by the last name segment alone (see ResolveFragmentType). Android loads exactly
            // the named class and fails otherwise.
            var type = ResolveFragmentType(className) ?? throw new InflateException("Binary XML file: Error inflating class fragment " + className);
            var f = (HostFragment)Activator.CreateInstance(type);
            var top = Host.TopActivity;
            var manager = f.IsSupport ? inflater.SupportManager ?? top?.FragmentHosts.FirstOrDefault(m => m.Support) : inflater.AppManager ?? top?.FragmentHosts.FirstOrDefault(m => !m.Support);
            if (manager == null) throw new InflateException("No fragment manager for " + className);
            // With no id attribute the fragment takes the parent's id, even when that is NoId.
            // Android instead throws when a layout fragment has no id, no tag and no parent with
            // an id.
            f.Id = a.Get("id") != null ? Host.IdFromXml(a.Get("id")) : parent.Id;
            f.Tag = a.Get("tag");
            f.FromLayout = true;
            f.Manager = manager;
            manager.Added.Add(f);
            f.OnAttach(manager.Activity);
            f.OnCreate(null);
            f.State = 1;
            manager.MakeView(f, parent);
            View view = f.View;
            // A null view from OnCreateView is replaced by an empty FrameLayout. Android throws
            // IllegalStateException when a fragment declared in a layout creates no view.
            if (view == null)
                f.View = view = new FrameLayout(inflater.Context);
            if (view.Parent is ViewGroup p) p.RemoveView(view);
            if (view.Id == View.NoId) view.Id = f.Id;
            int target = manager.CurrentState;
            if (target > 1) manager.MoveTo(f, target);
            return view;
        }

        static Type ResolveFragmentType(string name)
        {
            var key = name.ToLowerInvariant();
            Type best = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => typeof(HostFragment).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null))
                {
                    var full = t.FullName.Replace('+', '.').ToLowerInvariant();
                    if (full == key || "com." + full == key) return t;
                    if (best == null && key.EndsWith("." + t.Name.ToLowerInvariant())) best = t;
                }
            }
            return best;
        }

        // ---- menus ----
        public void CreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var f in Added.ToList())
            {
                if (f.State < 2 || f.IsHidden) continue;
                if (f.HasOptionsMenu) f.OnCreateOptionsMenu(menu, inflater);
                f.Children?.CreateOptionsMenu(menu, inflater);
            }
        }

        public void PrepareOptionsMenu(IMenu menu)
        {
            foreach (var f in Added.ToList())
            {
                if (f.State < 2 || f.IsHidden) continue;
                if (f.HasOptionsMenu) f.OnPrepareOptionsMenu(menu);
                f.Children?.PrepareOptionsMenu(menu);
            }
        }

        public bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var f in Added.ToList())
            {
                if (f.State < 2 || f.IsHidden) continue;
                if (f.HasOptionsMenu && f.OnOptionsItemSelected(item)) return true;
                if (f.Children != null && f.Children.DispatchOptionsItemSelected(item)) return true;
            }
            return false;
        }

        public IEnumerable<HostFragment> AllFragments()
        {
            foreach (var f in Added.ToList())
            {
                yield return f;
                if (f.Children != null)
                    foreach (var c in f.Children.AllFragments()) yield return c;
            }
        }
    }
}
