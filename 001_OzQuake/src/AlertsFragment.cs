/*
 * Shows the user's saved places in one grid and geocoding search results in a second grid, and
 * switches between them as the search action expands and collapses. A submitted query is geocoded
 * asynchronously into Values, which the search grid shows through MyPlaceAdapter. Tapping a result
 * saves it, collapses the search and rebuilds the saved-places grid. Tapping a saved place hands
 * it to AlertActivity through a static property and opens that screen. OnCreateOptionsMenu sets
 * the searchView and searchMenuItem fields, which the keyboard and collapse code use later.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using BrilaVan.Utils;
using com.brilavan.utils;
using Flurry.Analytics;

namespace OzQuake
{
    public class AlertsFragment : Fragment, MenuItemCompat.IOnActionExpandListener
    {
        private SearchView searchView;
        private IMenuItem searchMenuItem;

        /// <summary>
        /// Returning true lets the collapse go ahead. The keyboard is hidden and the saved-places
        /// grid comes back.
        /// </summary>
        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            HideKeyboard();
            Activity.FindViewById<GridView>(Resource.Id.GridViewCategory).Visibility = ViewStates.Visible;
            Activity.FindViewById<GridView>(Resource.Id.GridViewSearch).Visibility = ViewStates.Gone;
            return true;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            ((SearchView)item.ActionView).SetQueryHint($"{Resources.GetString(Resource.String.search)}...");
            Activity.FindViewById<GridView>(Resource.Id.GridViewSearch).Visibility = ViewStates.Visible;
            Activity.FindViewById<GridView>(Resource.Id.GridViewCategory).Visibility = ViewStates.Gone;
            return true;
        }


        public AlertsFragment()
        {
            // The fragment instance survives configuration changes such as rotation, so Values and
            // the search fields are kept.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Activity.Title = Resources.GetString(Resource.String.alerts);

            HasOptionsMenu = true;  //Needed to show menu

            var view = inflater.Inflate(Resource.Layout.fragment_alerts, null);
            // The ad banner starts only when ad removal is not owned. HideAds on resume covers a
            // purchase made after this view was built.
            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                AdMobHelper.StartAdMob(view.FindViewById<LinearLayout>(Resource.Id.LayoutAdPlaceholder), Activity);
            }

            // Grid positions follow the order of this list. GridViewOnItemClick relies on that
            // order when it reads the list again.
            var list = MyPlace.GetMyPlaces();
            var gridView = view.FindViewById<GridView>(Resource.Id.GridViewCategory);
            gridView.Adapter = new AlertAdapter(Activity, list);
            gridView.ItemClick += GridViewOnItemClick;

            var gridViewSearch = view.FindViewById<GridView>(Resource.Id.GridViewSearch);
            // The results grid stays hidden until the search action expands.
            gridViewSearch.Visibility = ViewStates.Gone;
            gridViewSearch.ItemClick += GridSearchOnItemClick;
            return view;
        }


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.search_menu, menu);
            searchMenuItem = (menu.FindItem(Resource.Id.search_art));

            var searchManager = (Android.App.SearchManager)Activity.GetSystemService(Context.SearchService); //getting reference to SearchManager
                                                                                       //It reads the searchable.xml configuration and adapts the search dialog based on the configurations define within the file

            searchView = (SearchView)searchMenuItem.ActionView; //To show search box in ActionBar
            // CollapseActionView makes the item expandable, and that is what fires the expand and
            // collapse callbacks registered below.
            MenuItemCompat.SetShowAsAction(searchMenuItem, (int)(ShowAsAction.IfRoom | ShowAsAction.CollapseActionView));
            MenuItemCompat.SetActionView(searchMenuItem, searchView);

            //Define the behavior of the SearchView component and changes made to it using events
            searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));// set our searchable.xml configuration to the search UI
            // The search text field is shown open instead of as a bare icon.
            searchView.SetIconifiedByDefault(false);


            searchView.QueryTextSubmit += (sender, e) => {
                var query = e.Query; //This is the text when the user hits 'enter' or 'go'
                // Null and whitespace-only queries are ignored. Marking the event handled stops
                // the SearchView from running its default submit action.
                if (query != null && query.Trim() != "")
                {
                    DoSearch(query);
                }
                e.Handled = true;
            };
            searchView.QueryTextChange += (sender, e) =>
            {
                // Typing alone does nothing. Results come only when a query is submitted.
                e.Handled = true;
            };

            if (searchMenuItem != null)
            {
                //Event to execute operation when the users clicks on the search icon
                MenuItemCompat.SetOnActionExpandListener(searchMenuItem, this);

                MenuItemCompat.SetActionView(searchMenuItem, searchView);
            }
        }


        private async void DoSearch(string query)
        {
            // Values is replaced only after the lookup completes. The results grid then gets a
            // fresh adapter over the new list.
            Values = await GeocodingHelper.GetCoordinatesByName(query);  //Async method to get data from Internet
            (Activity.FindViewById(Resource.Id.GridViewSearch) as GridView).Adapter = new MyPlaceAdapter(Activity, Values);
        }

        /// <summary>
        /// Holds the latest search results. Search grid positions index into this list, and it is
        /// null until the first search finishes.
        /// </summary>
        List<MyPlace> Values;

        private void GridSearchOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            var myPlace = Values[itemClickEventArgs.Position];
            MyPlace.AddMyPlace(myPlace);
            // Collapsing runs OnMenuItemActionCollapse, which swaps the grids back before the
            // refresh shows the newly added place.
            searchMenuItem?.CollapseActionView();
            RefreshGrid();
        }

        private void HideKeyboard()
        {
            var input = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            input.HideSoftInputFromWindow(searchView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        private void GridViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The list is read again at click time. Its indexes match the adapter built from the
            // same list at the last refresh.
            var place = MyPlace.GetMyPlaces()[itemClickEventArgs.Position];
            var intent = new Intent(Activity, typeof(AlertActivity));
            // The place reaches the alert screen through this static property, not through the
            // intent.
            AlertActivity.SelectedPlace = place;
            StartActivity(intent);
            FlurryAgent.LogEvent("Opened Alert Screen");
        }

        private void RefreshGrid()
        {
            var gridView = (GridView)(Activity.FindViewById(Resource.Id.GridViewCategory));
            gridView.InvalidateViews();
            var list = MyPlace.GetMyPlaces();
            // A new adapter over a freshly read list makes places added since the last build
            // appear.
            gridView.Adapter = new AlertAdapter(Activity, list);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilding on every resume picks up changes to the saved places since the grid was
            // built. It also hides the ads if ad removal was bought in the meantime.
            RefreshGrid();
            HideAds();
        }

        private void HideAds()
        {
            // If the placeholder lookup returns null, nothing changes.
            var layout = (LinearLayout)(Activity.FindViewById(Resource.Id.LayoutAdPlaceholder));
            if (layout != null && SettingsActivity.IsAdFreeItemPurchased())
            {
                layout.Visibility = ViewStates.Gone;
            }
        }
    }
}
