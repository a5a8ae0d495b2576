/*
 * Common base for the app's activities. A subclass supplies a layout id. OnCreate initialises
 * Xamarin.Essentials, sets that layout and, when the layout has a toolbar, installs it as the
 * action bar with home and up enabled. Pause and resume are forwarded to the ad helper, and
 * permission results go to Xamarin.Essentials before the base handler runs.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using com.brilavan.utils;
using Xamarin.Essentials;

namespace OzQuake
{
    public abstract class BaseActivity : AppCompatActivity
    {
        protected abstract int LayoutResource { get; }

        public Toolbar Toolbar { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Platform.Init(this, bundle);
            SetContentView(LayoutResource);
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }

        }

        /// <summary>
        /// Write-only. This needs the layout to contain a toolbar, because it calls through
        /// Toolbar, which stays null when OnCreate found none.
        /// </summary>
        protected int ActionBarIcon
        {
            set { Toolbar.SetNavigationIcon(value); }
        }

        protected override void OnPause()
        {
            base.OnPause();
            AdMobHelper.Pause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AdMobHelper.Resume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
