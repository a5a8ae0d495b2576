/*
 * Shows recent tsunamis in a pull-to-refresh grid that can be sorted by date or distance, filtered
 * by text, and tapped to open details. LoadData fetches the last 90 days on a thread-pool thread.
 * Back on the UI thread, it runs SortValues and then PrepareGrid, which builds a fresh adapter
 * over the static RecentTsunamis list. That list, the sort choice and the fragment instance are
 * static, so every step reads and replaces the same shared state. Sorting and filtering each swap
 * in a new list, which the next adapter wraps. OnResume reloads only after the place has changed;
 * it then re-sorts, rebuilds the grid, applies the distance unit and redraws.
 */
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Widget;
using System.Threading.Tasks;
using OzQuake.Adapters;
using OzQuake.Activities;
using Android.Content;
using System.Collections.Generic;
using Android.App;
using System.Linq;
using System;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidHUD;
using System.Threading;
using com.brilavan.utils;
using PullToRefresharp.Android.Widget;
using Android.Gms.Maps.Model;

namespace OzQuake
{
    // General: Fragments are designed to update UI away from the main activity.  I tried to keep 
    // consistent with code used mostly on the main quake list.  To get a better understanding of the code here,  examine the original
    // QuakeListFragment.cs

    public class TsunamiListFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Set in OnCreateView. The menu and the sort dialog's OK handler reach the fragment
        /// through it rather than through this.
        /// </summary>
        private static TsunamiListFragment _instance;
        private string[] items;
        /// <summary>
        /// Sort order last applied to RecentTsunamis. SortValues does nothing while it equals
        /// SortBy.
        /// </summary>
        private TsunamiSortByEnum _oldSortBy;
        /// <summary>
        /// Chosen sort order. It is static, so it outlives the fragment, and in this class only the
        /// sort dialog changes it.
        /// </summary>
        private static TsunamiSortByEnum _sortBy;

        /// <summary>
        /// The list the grid shows and that item clicks index into. Load, sort and filter each
        /// replace it with a new list rather than editing it.
        /// </summary>
        public static List<Tsunami> RecentTsunamis;
        /// <summary>
        /// The list from before the first filter. It is null while no filter is applied.
        /// </summary>
        public static List<Tsunami> PreFilteredTsunamis;

        public TsunamiListFragment()
        {
            // Keeps this fragment object across configuration changes such as rotation instead of
            // recreating it.
            this.RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.Activity.Title = Resources.GetString(Resource.String.LocationSearch) + " " + Resources.GetString(Resource.String.TsunamiList);
            HasOptionsMenu = true;

            var view = inflater.Inflate(Resource.Layout.NewTsunamiFragment, null);
            // Starts the background load. The grid is filled later on the UI thread when the load
            // finishes.
            LoadData();
            if (!SettingsActivity.IsAdFreeItemPurchased())
                AdMobHelper.StartAdMob(view.FindViewById<LinearLayout>(Resource.Id.mainLayout), this.Activity);

            var tsunamiGrid = view.FindViewById<PullToRefresharp.Android.Widget.GridView>(Resource.Id.gridview);
            tsunamiGrid.ItemClick += GridOnItemClick;
            // Pulling the grid down reloads. LoadData ends the refresh animation with
            // OnRefreshCompleted once the new list is shown.
            tsunamiGrid.RefreshActivated += (o, e) => LoadData();

            _instance = this;

            return view;
        }

        private void FilterTsunamis(string newFilter)
        {
            // There is nothing to filter before the first load.
            if (TsunamiListFragment.RecentTsunamis == null)
                return;

            var grid = this.Activity.FindViewById<Android.Widget.GridView>(Resource.Id.gridview);
            if (string.IsNullOrEmpty(newFilter))
            {
                // Reset search, return full list
                TsunamiListFragment.RecentTsunamis = PreFilteredTsunamis;
                // Clearing the cache lets the next filter capture the list current at that point
                // as the full list.
                PreFilteredTsunamis = null;
                grid.Adapter = new TsunamiImageAdapter(this.Activity, RecentTsunamis);
            }
            else if (newFilter.Length >= 2)
            {
                // apply filter
                if (PreFilteredTsunamis == null)
                    PreFilteredTsunamis = TsunamiListFragment.RecentTsunamis; // keep these in cache so I can reset the filter later

                // Later filters narrow whatever RecentTsunamis holds now, not the cached full
                // list. Name and Source match on any substring, but Country only on the whole
                // text, all ignoring case: filter "ja" keeps a name containing "Japan" but not a
                // Country of "Japan".
                TsunamiListFragment.RecentTsunamis = TsunamiListFragment.RecentTsunamis.Where(x =>
                   x.Name.IndexOf(newFilter, StringComparison.OrdinalIgnoreCase) >= 0
                || x.Source?.IndexOf(newFilter, StringComparison.OrdinalIgnoreCase) >= 0
                || x.Country?.Equals(newFilter, StringComparison.OrdinalIgnoreCase) == true).ToList();

                grid.Adapter = new TsunamiImageAdapter(this.Activity, RecentTsunamis);
            }

            // Runs for every input, so a one-letter filter, which changes no list, still refreshes
            // the count in the title.
            UpdateTitle();
        }

        /// <summary>
        /// Static instance of this fragment
        /// </summary>
        public static TsunamiListFragment Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.MenuTsunamiList, menu);
            // The order must follow TsunamiSortByEnum, because the checked position is cast
            // straight to it: 0 is Date, 1 is Distance.
            items = new string[] { _instance.Resources.GetString(Resource.String.TsunamiSortError), _instance.Resources.GetString(Resource.String.TsunamiSortDistance) };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.tsunamiSortBy)
            {
                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.Activity);
                builder.SetTitle(Resource.String.SortOptionsLoading);
                // The current sort order, cast to int, is the radio button preselected in the
                // dialog.
                var currentSortBy = (int)SortBy;
                builder.SetSingleChoiceItems(items, currentSortBy, SortByListClicked);
                builder.SetPositiveButton(Resource.String.Ok, (ss, ee) =>
                {
                    // The sender is the dialog. Its checked position is cast straight back to the
                    // enum, so the order of the items array decides which sort is chosen.
                    SortBy = (TsunamiSortByEnum)(ss as AndroidX.AppCompat.App.AlertDialog).ListView.CheckedItemPosition;
                    // Order matters: sort first, then build a new adapter over the sorted list,
                    // then redraw.
                    _instance.SortValues();
                    _instance.PrepareGrid();
                    _instance.RefreshGrid();
                });
                builder.Show();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SortByListClicked(object sender, DialogClickEventArgs eventargs)
        {
        }

        private async void GridOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // Flashes the tapped cell grey for 200 ms before opening the details. The handler is
            // async void, so the UI thread is not blocked during the delay.
            itemClickEventArgs.View.SetBackgroundColor(Android.Graphics.Color.LightGray);
            await Task.Delay(200);
            itemClickEventArgs.View.SetBackgroundColor(Android.Graphics.Color.White);

            // The position indexes RecentTsunamis directly. This holds because every adapter is
            // built over that same list.
            var item = RecentTsunamis[itemClickEventArgs.Position];

            var intent = new Intent(this.Activity, typeof(TsunamiInfo));
            // The tapped item reaches TsunamiInfo through a static list set before StartActivity,
            // not through intent extras.
            TsunamiInfo.Values = new List<Tsunami>() { item };
            StartActivity(intent);
            Flurry.Analytics.FlurryAgent.LogEvent("Invoked Locate feature");
        }

        private void RefreshGrid()
        {
            // Only redraws the visible cells from the current adapter; it does not replace the
            // adapter.
            this.Activity.FindViewById<Android.Widget.GridView>(Resource.Id.gridview).InvalidateViews();
        }

        public override void OnResume()
        {
            base.OnResume();
            // LoadData returns at once, so the steps below still work on the old list until the
            // load finishes and sorts again.
            if (MyPlace.IsUpdated) // we need to retrieve all new data here based on new location
                LoadData();
            SortValues(); // this would need to change if a preference data load is needed
            PrepareGrid();
            // The unit is set before the redraw so distances show in the chosen unit.
            SetUnitType();
            RefreshGrid();
        }

        public override void OnPause()
        {
            base.OnPause();
        }
     
        /// <summary>
        /// Sort values
        /// </summary>
        private void SortValues()
        {
            if (RecentTsunamis == null)
                return;
            // fix is related to the sort bug: only needs to sort when the list is fully loaded
            if (_oldSortBy == SortBy || RecentTsunamis.Count < ServiceRepository.GetRecentTsunamisCount())
                return;
            // Reached only when the choice changed and the list is complete. For example, with 15
            // of 20 repository items loaded nothing is sorted and _oldSortBy stays unchanged, so a
            // later call tries again.
            switch (SortBy)
            {
                // Newest first.
                case TsunamiSortByEnum.Date: RecentTsunamis = RecentTsunamis.OrderByDescending(x => x.TimeUtc).ToList(); break;
                // Nearest first. OrderBy is stable, so equal distances keep their previous order.
                case TsunamiSortByEnum.Distance: RecentTsunamis = RecentTsunamis.OrderBy(x => x.Distance).ToList(); break;

            }
            _oldSortBy = SortBy;
        }

        public static TsunamiSortByEnum SortBy
        {
            get { return _sortBy; }
            set
            {
                _sortBy = value;
            }
        }

        public bool NeedsDataLoad()
        {
            // True in exactly the case SortValues skips: a changed sort order while the list has
            // fewer items than the repository count.
            return this._oldSortBy != SortBy && RecentTsunamis.Count < ServiceRepository.GetRecentTsunamisCount();
        }

        /// <summary>
        /// Async data load
        /// </summary>
        private void LoadData()
        {

            // The device location is copied into QuakeInfo on the calling thread before the
            // background fetch starts. Without location, the previous values stay.
            if (LocationHelper.IsLocationEnabled())
            {
                LatLng currentLoc = LocationHelper.GetCurrentLocation();
                QuakeInfo.CurrentLatitude = currentLoc.Latitude;
                QuakeInfo.CurrentLongitude = currentLoc.Longitude;
            }

            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    // Returns when the fragment is no longer attached by the time the work runs.
                    if (Activity == null)
                        return;
                    AndHUD.Shared.Show(Activity, this.Resources.GetString(Resource.String.RecentTsunamis) + "...", -1, MaskType.Clear);

                    var toDate = DateTime.UtcNow;
                    // Fetches the window from 90 days before now up to now, in UTC.
                    RecentTsunamis = TsunamiHelper.GetTsunamiList(toDate.AddDays(-90), toDate);


                    // The map fragment gets the list as fetched. The sort below builds a separate
                    // list for this grid.
                    TsunamiMapFragment.Values = RecentTsunamis;
                    // Everything that touches views runs on the UI thread.
                    Activity.RunOnUiThread(() =>
                    {
                        UpdateTitle();
                        _oldSortBy = TsunamiSortByEnum.None; // a fresh list is not sorted yet
                        SortValues();
                        PrepareGrid();
                        AndHUD.Shared.Dismiss(Activity);
                        // Clearing the flag stops OnResume from reloading again until the place
                        // changes.
                        MyPlace.IsUpdated = false;
                        Activity.FindViewById<PullToRefresharp.Android.Widget.GridView>(Resource.Id.gridview).OnRefreshCompleted();
                        if (RecentTsunamis.Count == 0)
                        {
                            MessageBoxHelper.Show(Activity, Resources.GetString(Resource.String.TsunamiHasCancelled));
                        }
                    });
                }
                catch {
                    // On any failure the loading overlay is dismissed so it does not stay on
                    // screen.
                    AndHUD.Shared.Dismiss(Activity);
                }
            });
        }

        /// <summary>
        /// Sets the distance unit to either miles or kilometers
        /// </summary>
        private static void SetUnitType()
        {
            string units = Setting.GetSetting("unit_type");

            // Any stored value other than exactly "Miles", including a missing one, leaves
            // Kilometers in the static Tsunami.CurrentUnits.
            Tsunami.CurrentUnits = UnitEnum.Kilometers;
            if (units == "Miles")
                Tsunami.CurrentUnits = UnitEnum.Miles;
        }

        private void PrepareGrid()
        {
            if (RecentTsunamis == null)
                return;
            var grid = this.Activity.FindViewById<Android.Widget.GridView>(Resource.Id.gridview);
            // Assigning a new adapter is what makes the grid show a replaced list.
            grid.Adapter = new TsunamiImageAdapter(this.Activity, RecentTsunamis);
        }

        /// <summary>
        /// Update the chrome title
        /// </summary>
        private void UpdateTitle()
        {
            this.Activity.Title = Resources.GetString(Resource.String.LocationSearch) + " " + Resources.GetString(Resource.String.TsunamiList);
            // With 12 tsunamis loaded, the title ends in " [12]". Before the first load, no count
            // is shown.
            if (RecentTsunamis != null)
                this.Activity.Title += string.Format(" [{0}]", RecentTsunamis.Count);
        }

        public int RecentTsunamisCount
        {
            // Reports the repository's count, not the size of RecentTsunamis, which can differ
            // after filtering.
            get { return ServiceRepository.GetRecentTsunamisCount(); }
            set
            {

            }
        }
    }
}
