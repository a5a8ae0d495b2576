// Stand-in for Xamarin.Essentials.Platform for Android: the calls the app makes. Essentials needs no set-up here and the
// app asks for no permission through it.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
