// Stand-in for Xamarin.Essentials (Platform, MainThread) for Android: the parts the app calls.
using System;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void Init(Application application)
        {
        }

        /// <summary>Essentials' own permission requests would complete here; the app asks for none through it.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public static partial class MainThread
    {
        public static bool IsMainThread => AndroidHost.Host.IsUiThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                AndroidHost.Host.Post(action);
        }
    }
}
