// Part of the stand-in Android host: booting the app, the activity stack with its lifecycle, results, intents that leave
// the app, shown dialogs, and shutting down.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public static partial class Host
    {
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        /// <summary>Other apps opened over the app by intents it started (topmost last); `back` returns from them.</summary>
        internal static readonly List<(Intent intent, Activity from, int requestCode)> OutsideApps = new List<(Intent, Activity, int)>();

        /// <summary>The app's assembly (given to Boot).</summary>
        public static Assembly AppAssembly { get; private set; }

        public static Activity TopActivity => Activities.LastOrDefault(a => !a.IsFinishing) ?? Activities.LastOrDefault();

        /// <summary>Installs the app (its Application class, every permission granted) and starts its launcher activity.</summary>
        public static void Boot(Assembly app)
        {
            AppAssembly = app;
            StartHttpTracking();
            RunOnUi(() =>
            {
                var types = SafeTypes(app);
                Type appType = null;
                var name = (string)Manifest.Root.Element("application")?.Attribute((System.Xml.Linq.XNamespace)"http://schemas.android.com/apk/res/android" + "name");
                if (name != null)
                    appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && (t.FullName == name || t.FullName.Equals(name.TrimStart('.'), StringComparison.OrdinalIgnoreCase) || name.EndsWith("." + t.Name)));
                if (appType == null)
                    appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
                Application application;
                var ctor = appType?.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
                if (appType == null) application = new Application();
                else if (ctor != null) application = (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
                else application = (Application)Activator.CreateInstance(appType, true);
                Install(application);
                var launcher = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("the app has no launcher activity ([Activity(MainLauncher = true)])");
                var intent = new Intent(application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
                StartActivity(application, intent, -1);
            });
            WaitIdle();
        }

        /// <summary>Ends the app: its activities are paused, stopped and destroyed (top first); the UI thread stops.</summary>
        public static void Shutdown()
        {
            if (ui == null) return;
            try
            {
                RunOnUi(() =>
                {
                    foreach (var d in Dialogs.ToList()) d.DismissQuietly();
                    OutsideApps.Clear();
                    foreach (var a in Enumerable.Reverse(Activities).ToList())
                    {
                        if (a.State == 4) a.PerformPause();
                        if (a.State >= 2) a.PerformStop();
                        a.PerformDestroy();
                    }
                    Activities.Clear();
                });
            }
            finally
            {
                StopUi();
            }
        }

        static Type[] SafeTypes(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        internal static string ActivityLabel(Type t)
        {
            var label = t.GetCustomAttribute<ActivityAttribute>()?.Label;
            if (label != null)
            {
                try { return Android.Content.Res.Resources.Instance.ResolveText(label); } catch (Exception) { return label; }
            }
            var appLabel = (string)Manifest.Root.Element("application")?.Attribute((System.Xml.Linq.XNamespace)"http://schemas.android.com/apk/res/android" + "label");
            try { return appLabel == null ? t.Name : Android.Content.Res.Resources.Instance.ResolveText(appLabel); } catch (Exception) { return appLabel; }
        }

        static Type ResolveActivity(Intent intent)
        {
            if (intent.Component?.Type != null) return intent.Component.Type;
            var types = AppAssembly != null ? SafeTypes(AppAssembly) : AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).ToArray();
            var activities = types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            var cls = intent.Component?.ClassName;
            if (cls != null)
            {
                // Here a component name can match case-insensitively, by the Activity attribute's
                // Name, or by a trailing simple class name; Android resolves an explicit component
                // only by its exact class name.
                return activities.FirstOrDefault(t => t.FullName == cls || t.FullName.Equals(cls, StringComparison.OrdinalIgnoreCase)
                    || t.GetCustomAttribute<ActivityAttribute>()?.Name == cls || cls.EndsWith("." + t.Name));
            }
            if (intent.Action != null && intent.Action != Intent.ActionMain && (intent.Package == null || intent.Package == PackageName))
                return activities.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            return null;
        }

        /// <summary>Context.StartActivity / Activity.StartActivityForResult: an app activity opens on the back stack; any
        /// other intent leaves the app (printed) and comes back on `back` (with Result.Canceled when a result was asked).</summary>
        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            // The device's other apps (browser, mail, SMS, phone, maps, store) handle only these schemes.
            var scheme = intent.Data?.Scheme;
            // Another app is taken to handle any intent that has no data, or whose data uses one
            // of these schemes, when no app activity matches it; on a device, Android throws
            // ActivityNotFoundException whenever no installed activity matches the intent.
            if (scheme != null && Array.IndexOf(new[] { "http", "https", "mailto", "market", "sms", "smsto", "tel", "geo", "file", "content" }, scheme) < 0 && ResolveActivity(intent) == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Describe());
            if (!IsUiThread)
            {
                Post(() => StartActivity(from, intent, requestCode));
                return;
            }
            var type = ResolveActivity(intent);
            var top = TopActivity;
            if (type == null)
            {
                Print("intent leaves the app: " + intent.Describe());
                if (top != null && top.State == 4) top.PerformPause();
                if (top != null && top.State >= 3) top.PerformStop();
                OutsideApps.Add((intent, requestCode >= 0 ? from as Activity ?? top : null, requestCode));
                return;
            }
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            bool singleTop = attr?.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                var existing = Activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                if (existing != null)
                {
                    foreach (var above in Activities.Skip(Activities.IndexOf(existing) + 1).Reverse().ToList())
                        FinishNow(above, false);
                    if (singleTop)
                    {
                        DeliverNewIntent(existing, intent);
                        return;
                    }
                    FinishNow(existing, false);
                    top = TopActivity;
                }
            }
            if (singleTop && top != null && top.GetType() == type && OutsideApps.Count == 0)
            {
                DeliverNewIntent(top, intent);
                return;
            }
            // On the UI thread, the new activity is created, started and resumed before
            // StartActivity returns; on Android, startActivity only queues the launch, and the
            // lifecycle calls come later.
            var act = (Activity)Activator.CreateInstance(type);
            act.Intent = intent;
            act.RequestCode = requestCode;
            act.ResultTo = requestCode >= 0 ? (from as Activity ?? top) : null;
            Print("activity started: " + type.Name);
            if (top != null && top.State == 4) top.PerformPause();
            Activities.Add(act);
            act.PerformCreate(null);
            if (!act.IsFinishing)
            {
                act.PerformStart();
                act.PerformResume();
            }
            if (top != null && top.State >= 3 && !top.IsFinishing) top.PerformStop();
        }

        static void DeliverNewIntent(Activity a, Intent intent)
        {
            bool resumed = a.State == 4;
            if (resumed) a.PerformPause();
            Print("new intent to " + a.GetType().Name + ": " + intent.Describe());
            a.Intent = intent;
            a.PerformNewIntent(intent);
            if (resumed) a.PerformResume();
        }

        /// <summary>Activity.Finish: on the UI thread's next turn the activity leaves the stack; the one below comes back
        /// (with the result when it started the finished one for a result).</summary>
        internal static void FinishActivity(Activity a)
        {
            if (a.IsFinishing) return;
            a.IsFinishing = true;
            Post(() => FinishNow(a, true));
        }

        static void FinishNow(Activity a, bool resumeNext)
        {
            if (!Activities.Contains(a)) return;
            a.IsFinishing = true;
            bool wasTop = Activities.LastOrDefault() == a;
            if (a.State == 4) a.PerformPause();
            Activities.Remove(a);
            foreach (var d in Dialogs.Where(d => d.Context == a).ToList()) d.DismissQuietly();
            Print("activity finished: " + a.GetType().Name);
            var next = TopActivity;
            if (resumeNext && wasTop && next != null && OutsideApps.Count == 0)
            {
                if (next.State < 3)
                {
                    next.PerformRestart();
                    next.PerformStart();
                }
                if (a.ResultTo == next && a.RequestCode >= 0)
                    next.PerformActivityResult(a.RequestCode, a.ResultCode, a.ResultData);
                next.PerformResume();
            }
            if (a.State >= 3) a.PerformStop();
            a.PerformDestroy();
            if (Activities.Count == 0)
                Print("the app has no activity left (closed)");
        }

        /// <summary>Returns from the topmost outside app to the app (its activity restarts; a result, if asked for, is Canceled).</summary>
        internal static bool ReturnFromOutsideApp()
        {
            if (OutsideApps.Count == 0) return false;
            var (intent, from, requestCode) = OutsideApps[OutsideApps.Count - 1];
            OutsideApps.RemoveAt(OutsideApps.Count - 1);
            Print("back from the outside app: " + (intent.Action ?? intent.Component?.ClassName));
            var top = TopActivity;
            if (top == null || OutsideApps.Count > 0) return true;
            if (top.State < 3)
            {
                top.PerformRestart();
                top.PerformStart();
            }
            if (from != null && requestCode >= 0)
                from.PerformActivityResult(requestCode, Result.Canceled, null);
            top.PerformResume();
            return true;
        }

        internal static void ShowDialog(Dialog d)
        {
            Dialogs.Remove(d);
            Dialogs.Add(d);
            var text = !string.IsNullOrEmpty(d.TitleText) ? d.TitleText : (d as AlertDialog)?.MessageText ?? "";
            Print("dialog shown: " + text.Replace("\n", " "));
        }

        internal static void HideDialog(Dialog d) => Dialogs.Remove(d);

        /// <summary>The activity whose window shows the dialog (a dialog made on another context shows over the top one).</summary>
        static Activity OwnerOf(Dialog d)
        {
            for (var c = d.Context; c != null; c = (c as ContextWrapper)?.BaseContext)
                if (c is Activity a) return a;
            return null;
        }

        /// <summary>The dialogs shown over the top activity (those of activities below it are hidden behind it).</summary>
        internal static IEnumerable<Dialog> ShownDialogs => OutsideApps.Count > 0 ? Enumerable.Empty<Dialog>() : Dialogs.Where(d => OwnerOf(d) == null || OwnerOf(d) == TopActivity).ToList();

        internal static Dialog TopDialog => ShownDialogs.LastOrDefault();

        /// <summary>Whether the view's window is the one in front: the top activity's, or a dialog shown over it.</summary>
        internal static bool IsOnScreen(View v)
        {
            var root = v.RootView;
            if (OutsideApps.Count > 0) return false;
            return TopActivity?.Decor == root || ShownDialogs.Any(d => d.ContentView?.RootView == root || (d as AlertDialog)?.ListView == root);
        }

        internal static bool IsInWindow(View v)
        {
            var root = v.RootView;
            return Activities.Any(a => a.Decor == root) || Dialogs.Any(d => d.ContentView?.RootView == root || (d as AlertDialog)?.ListView == root);
        }
    }
}
