// Stand-in for Android.Content.Context (UI part): resources, starting activities, system services, strings and drawables.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using AndroidHost;

namespace Android.Content
{
    public partial class Context
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string SearchService = "search";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";
        public const string Vibrator = "vibrator";

        public virtual Resources Resources => Resources.Instance;

        public string GetString(int resId) => Resources.GetString(resId);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>A system service by its name; the SDK stand-ins register theirs in Host.SystemServices.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return this is Android.App.Activity a ? a.LayoutInflater : new Android.Views.LayoutInflater(this);
                case SearchService: return Android.App.SearchManager.Instance;
                case InputMethodService: return InputMethods;
                case Vibrator: return Android.OS.Vibrator.Instance;
            }
            return Host.SystemServices.TryGetValue(name, out var factory) ? factory(this) : null;
        }

        static readonly Android.Views.InputMethods.InputMethodManager InputMethods = new Android.Views.InputMethods.InputMethodManager();
    }
}

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>System services by name (Context.GetSystemService): the SDK stand-ins add theirs (notification, location...).</summary>
        public static readonly Dictionary<string, Func<Android.Content.Context, Java.Lang.Object>> SystemServices =
            new Dictionary<string, Func<Android.Content.Context, Java.Lang.Object>>();
    }
}
