/*
 * Shows the user's favourite quakes in a grid and opens a chosen one on the map. The grid's
 * adapter is rebuilt from UserRepository on every resume, so changes made elsewhere appear on
 * return, and the click handler reads from that same list. A click stores the quake for the map's
 * info window and switches the home activity to the map (position 1). It then hands MapFragment a
 * list holding only that quake.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Flurry.Analytics;

namespace OzQuake
{
    public class FavoritesFragment : Fragment
    {
        List<QuakeInfo> locations;
        public FavoritesFragment()
        {
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            FlurryAgent.LogEvent("Opened Favorites screen");
            Activity.Title = Resources.GetString(Resource.String.favorites);
            var view = inflater.Inflate(Resource.Layout.fragment_favorites, null);
            var gridview = view.FindViewById<GridView>(Resource.Id.gridview);
            gridview.ItemClick += GridOnItemClick;
            // The ad strip is only started when the ad-free purchase has not been made.
            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                var ll = view.FindViewById<LinearLayout>(Resource.Id.ads);
                com.brilavan.utils.AdMobHelper.StartAdMob(ll, Activity);
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            locations = UserRepository.GetFavoriteQuakes();
            // Looked up through the activity rather than the inflated view, so it relies on the
            // fragment's view already being attached when OnResume runs.
            var gridview = Activity.FindViewById<GridView>(Resource.Id.gridview);
            gridview.Adapter = new ImageAdapter(Activity, locations);
        }

        void GridOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            var quakeInfo = locations[itemClickEventArgs.Position];
            CustomInfoWindowAdapter.Quake = quakeInfo;
            HomeView.Instance.ListItemClicked(1);
            var quakes = new List<QuakeInfo>();
            quakes.Add(quakeInfo);
            MapFragment.Values = quakes;
            FlurryAgent.LogEvent("Opened from Favorites");
        }
    }
}
