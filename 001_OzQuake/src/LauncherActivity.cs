using Android.App;
using Android.OS;

namespace OzQuake
{
    /// <summary>
    /// The launcher entry: HomeView is not the main launcher, so this opens it and closes.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(HomeView));
            Finish();
        }
    }
}
