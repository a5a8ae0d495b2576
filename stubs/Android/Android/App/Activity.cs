// Stand-in for Android.App.Activity of Mono.Android: lifecycle driven by the host's activity stack (Host/UiActivities.cs),
// content view, options menu, fragments, results and permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        public Activity()
        {
            Decor = new FrameLayout(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            layoutInflater = new LayoutInflater(this);
            appFragments = new FragmentManager(new FragmentHostManager(this, null, false));
            layoutInflater.AppManager = appFragments.Host;
        }

        readonly LayoutInflater layoutInflater;
        readonly FragmentManager appFragments;
        string title;

        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater => layoutInflater;
        public MenuInflater MenuInflater => new MenuInflater(this);
        public FragmentManager FragmentManager => appFragments;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        /// <summary>
        /// With no application context set, this stub returns the activity itself, while on Android
        /// the application context is the app-wide context.
        /// </summary>
        public override Context ApplicationContext => Android.App.Application.Context ?? this;

        /// <summary>The window's root: holds the content view.</summary>
        internal readonly FrameLayout Decor;
        internal int State;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal IMenu OptionsMenu;
        internal bool MenuValid;

        public virtual string Title
        {
            get => title ?? Host.ActivityLabel(GetType());
            set { title = value; OnTitleChanged(value); }
        }

        protected virtual void OnTitleChanged(string title) { }

        // ---- lifecycle (called by the host) ----
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnKeyUp([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            OnBackPressed();
            return true;
        }
        public virtual bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        internal void PerformCreate(Bundle b) { OnCreate(b); State = 1; OnPostCreate(b); }
        internal void PerformStart() { OnStart(); State = 3; DispatchFragments(); }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformResume() { OnResume(); State = 4; DispatchFragments(); OnPostResume(); }
        internal void PerformPause() { State = 3; DispatchFragments(); OnPause(); }
        internal void PerformStop() { State = 2; DispatchFragments(); OnStop(); }
        internal void PerformDestroy() { State = 0; DispatchFragments(); OnDestroy(); IsDestroyed = true; }
        internal void PerformNewIntent(Intent i) => OnNewIntent(i);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>The fragment managers of the activity, for the host.</summary>
        internal virtual IEnumerable<FragmentHostManager> FragmentHosts { get { yield return appFragments.Host; } }

        internal void DispatchFragments()
        {
            foreach (var m in FragmentHosts) m.DispatchState();
        }

        // ---- content ----
        public void SetContentView(int layoutResID)
        {
            Decor.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Decor, true);
            OnContentChanged();
        }

        public virtual void OnContentChanged() { }

        public View FindViewById(int id) => Decor.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Decor.FindViewById(id) as T;

        public void RunOnUiThread(Action action)
        {
            if (Host.IsUiThread) action();
            else Host.Post(action);
        }

        // ---- menu ----
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void InvalidateOptionsMenu() => MenuValid = false;

        /// <summary>Android's dispatch of a chosen item: the activity first, then its fragments.</summary>
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (OnOptionsItemSelected(item)) return true;
            foreach (var m in FragmentHosts)
                if (m.DispatchOptionsItemSelected(item)) return true;
            return false;
        }

        // ---- navigation ----
        public virtual void OnBackPressed()
        {
            if (appFragments.Host.PopBackStackImmediate()) return;
            Finish();
        }

        public virtual void Finish() => Host.FinishActivity(this);

        public override void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);

        /// <summary>The device grants every permission: the result comes on the UI thread's next turn.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Android shows the user a prompt and can report denials, but this stub never prompts
            // and reports every permission as granted.
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }
    }
}
