/*
 * Main activity, with a navigation drawer and a single fragment container. OnCreate sets up
 * analytics, localized strings, GPS updates that feed QuakeInfo's current coordinates, marker
 * images and in-app billing. It then maps drawer items to ListItemClicked positions, and each
 * position replaces the container's fragment. The static Instance and the ShowMapFragment flag let
 * other code switch screens or ask for the map on the next start. Activity results are passed to
 * the share and billing helpers, and configuration changes re-centre the map instead of recreating
 * the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Flurry.Analytics;
using Java.Lang;
using com.brilavan.utils;
using Google.Android.Material.Navigation;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace OzQuake
{
    [Activity(Label = "@string/app_name", MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.StateHidden)]
    public class HomeView : BaseActivity, ILocationListener
    {
        private NavigationView navigationView;
        private static HomeView _instance;
        /// <summary>
        /// Read once in OnCreate: when set, the map opens instead of the list, and the flag is then
        /// cleared.
        /// </summary>
        private static bool _showMapFragment;
        public const string ApplicationId = "YOUR_NAG_MESSAGE_APP_ID";
        string oldRegistrationId;
        /// <summary>
        /// Updated in OnConfigurationChanged. Orientation changes are declared in the Activity
        /// attribute, so rotation reaches that method instead of recreating the activity.
        /// </summary>
        public Orientation CurrentOrientation;



        /// <summary>
        /// Only the coordinates are kept, in static fields on QuakeInfo; the provider and status
        /// callbacks below do nothing.
        /// </summary>
        void ILocationListener.OnLocationChanged(Location location)
        {
            QuakeInfo.CurrentLatitude = location.Latitude;
            QuakeInfo.CurrentLongitude = location.Longitude;
        }

        void ILocationListener.OnProviderDisabled(string provider)
        {
            
        }

        void ILocationListener.OnProviderEnabled(string provider)
        {
        }

        void ILocationListener.OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        protected override int LayoutResource => Resource.Layout.activity_home;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FlurryAgent.Init(this, "YOUR_FLURRY_API_KEY");
            Title = Resources.GetString(Resource.String.OzQuake);
            TimeSpanFormattingExtensionsHelper.InitStrings();
            MyPlace.CurrentLocationLabel = Resources.GetString(Resource.String.current_location_label);
            (GetSystemService(LocationService) as LocationManager)?.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, this);

            // Called by the billing helper after a purchase; only the ad-free product hides the ad
            // container.
            Action<string> productPurchased = productId =>
            {
                if (productId == SettingsActivity.InAppPurchaseAdFreeProductId)
                {
                    FindViewById(Resource.Id.ads).Visibility = ViewStates.Gone;
                }
            };
            AssetsHelper.ApplicationContext = ApplicationContext;
            MarkerGenerator.Generate();
            // Because OnCreate is async void, control returns to Android here until billing setup
            // finishes. The drawer handler, the first fragment and Instance are only set after
            // that, so Instance stays null until then.
            await Helpers.InAppBillingHelper.StartSetupAsync(this, productPurchased);
            var drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // Replaces the up arrow that BaseActivity enabled with the drawer icon;
            // OnOptionsItemSelected opens the drawer when it is tapped.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.NavigationItemSelected += (sender, e) =>
            {
                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.nav_items:
                        ListItemClicked(0);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_map:
                        // The drawer's map entry shows the list screen's recent quakes, while a
                        // favourite click passes the map a single quake.
                        MapFragment.Values = ListFragment.RecentQuakes;
                        ListItemClicked(1);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_tsunami:
                        ListItemClicked(2);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_favorites:
                        ListItemClicked(3);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_alerts:
                        ListItemClicked(4);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_stay:
                        ListItemClicked(8);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_faq:
                        ListItemClicked(9);
                        drawerLayout.CloseDrawers();
                        break;
                    case Resource.Id.nav_about:
                        ListItemClicked(10);
                        drawerLayout.CloseDrawers();
                        break;
                }
            };

            // Positions follow the switch in ListItemClicked. When there is saved state, no
            // fragment is added here, so the fragments restored by the fragment manager stay in
            // place.
            if (ShowMapFragment)
            {
                ListItemClicked(1);
                ShowMapFragment = false;
            }
            else if (savedInstanceState == null)
            {
                ListItemClicked(0);
            }
            // Set late, so static callers only reach an activity whose drawer and first fragment
            // are already set up.
            _instance = this;
            NagMessageHelper.ShowNagMessageIfAvailable(ApplicationId, this);
            // Notification extras are read from the launch intent, and a notification channel is
            // only created when Play Services are available.
            ozquake.services.FcmHelper.GetIntentExtras(this);
            if (ozquake.services.FcmHelper.IsPlayServicesAvailable(this))
            {
                await ozquake.services.FcmHelper.CreateNotificationChannel(this);
            }
        }

    

        private void StartFirebase()
        {
        }

        public static HomeView Instance
        {
            get { return _instance; }
        }

        public static bool ShowMapFragment
        {
            get { return _showMapFragment; }
            set { _showMapFragment = value; }
        }

        /// <summary>
        /// Maps a screen position to a new fragment and swaps it into the container. The drawer
        /// never uses position 11 (tsunami map). Positions with no case, such as 5 to 7, leave
        /// fragment null.
        /// </summary>
        public void ListItemClicked(int position)
        {
            AndroidX.Fragment.App.Fragment fragment = null;

            switch (position)
            {
                case 0:
                    fragment = new ListFragment();
                    break;
                case 1:
                    fragment = new MapFragment();
                    break;
                case 2:
                    fragment = new TsunamiListFragment();
                    break;
                case 3:
                    fragment = new FavoritesFragment();
                    break;
                case 4:
                    fragment = new AlertsFragment();
                    break;
                case 8:
                    fragment = new StayInTouchFragment();
                    break;
                case 9:
                    fragment = new FAQFragment();
                    break;
                case 10:
                    fragment = new AboutFragment();
                    break;
                case 11:
                    fragment = new TsunamiMapFragment();
                    break;
            }

            // CommitAllowingStateLoss lets the swap run even after the activity's state has been
            // saved, for example from a late drawer tap or a call through Instance. The cost is
            // that such a change is not restored with that state.
            SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.fragment_container, fragment)
                .CommitAllowingStateLoss();
        }



        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                if (drawerLayout != null)
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Both helpers see every result. Any Ok result is treated as a successful purchase: the
        /// map's ads are hidden and the event is logged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Helpers.ShareHelperAndroid.OnActivityResult(requestCode, resultCode, data);
            Helpers.InAppBillingHelper.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (MapFragment.Instance != null) MapFragment.Instance.HideAds();
                FlurryAgent.LogEvent("Purchase was successful");
            }
        }

        /// <summary>
        /// Backed by the persisted "deviceToken" setting, so the value survives app restarts.
        /// </summary>
        public static string RegistrationId
        {
            get { return Setting.GetSetting("deviceToken"); }
            set { Setting.SetSetting("deviceToken", value); }
        }

        protected override void OnDestroy()
        {
            Helpers.InAppBillingHelper.Disconnect();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Runs instead of recreation for the declared orientation, screen-size and keyboard
        /// changes, and asks the current map fragment to re-centre on its selected quake.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (MapFragment.Instance != null)
                MapFragment.Instance.CenterSelectedQuake(1);
             
            CurrentOrientation = newConfig.Orientation;
        }
    }
}
