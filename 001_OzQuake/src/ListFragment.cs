/*
 * Shows recent earthquakes in a pull-to-refresh grid, with a text filter, a sort dialog, and a tap
 * that passes the chosen quake to the map. The static lists RecentQuakes and PreFilteredQuakes
 * hold the shared state. LoadData fetches on a thread-pool thread, then on the UI thread it sorts,
 * rebuilds the adapter and updates the title. Sorting is skipped while _oldSortBy already equals
 * SortBy, and a fresh load resets it to None. The menu code reads resources through _instance,
 * which OnCreateView sets, so the view must be created first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Text;
using Android.Graphics;

using AndroidX.Fragment.App;
using PullToRefresharp.Android.Widget;

using Flurry.Analytics;

using Android.Gms.Maps.Model;

using AndroidHUD;


namespace OzQuake
{

	public class ListFragment : AndroidX.Fragment.App.Fragment {

		/// <summary>
		/// Static handle to the fragment, set in OnCreateView and used by the menu and sort-dialog
		/// code.
		/// </summary>
		static ListFragment _instance;
		string[] items;
		/// <summary>
		/// Sort order that RecentQuakes is already in.
		/// </summary>
		private SortByEnum _oldSortBy;
		/// <summary>
		/// The list the grid shows, which is the filtered subset while a filter is active.
		/// </summary>
		public static List<QuakeInfo> RecentQuakes;
		/// <summary>
		/// Full list saved while a filter is active, and null otherwise.
		/// </summary>
		public static List<QuakeInfo> PreFilteredQuakes;

		public ListFragment () {
			// Keeps this fragment instance across configuration changes instead of recreating it.
			RetainInstance = true;
		}

		public override Android.Views.View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {

			base.OnCreateView (inflater, container, savedInstanceState);

			Activity.Title = Resources.GetString (Resource.String.recent_earthquakes_txt);
			HasOptionsMenu = true;

			var view = inflater.Inflate (Resource.Layout.ListTab, null);

			// Returns at once; the grid is filled later on the UI thread.
			LoadData ();

			if (!SettingsActivity.IsAdFreeItemPurchased()) {
				com.brilavan.utils.AdMobHelper.StartAdMob (view.FindViewById<LinearLayout> (Resource.Id.listAdView), Activity);
			}

			PullToRefresharp.Android.Widget.GridView gridView = view.FindViewById<PullToRefresharp.Android.Widget.GridView> (Resource.Id.gridView);
			gridView.ItemClick += GridOnItemClick;

			EditText txtSearchFilter = view.FindViewById<EditText> (Resource.Id.txtFilter);
			txtSearchFilter.InputType = InputTypes.ClassText;
			txtSearchFilter.SetSingleLine ();
			txtSearchFilter.TextChanged += (object s, Android.Text.TextChangedEventArgs a) => {

				if (a.Text != null)
					FilterQuakes (a.Text.ToString ());

			};


			gridView.RefreshActivated += (o, e) => {
				
				// Empties the search box so the list shown after the reload is not filtered.
				txtSearchFilter.Text = null;
				LoadData ();

			};

			_instance = this;

			return view;
		}


		void FilterQuakes(string newFilter ) {

			if (RecentQuakes == null)
				return;

			Android.Widget.GridView gridView = Activity.FindViewById<Android.Widget.GridView> (Resource.Id.gridView);

			// A one-character filter changes nothing, so the grid keeps its last state until two
			// characters are typed or the box is emptied (which keeps the list when it was not filtered).
			if (string.IsNullOrEmpty (newFilter)) {
				
				// Restores the saved full list when the box is cleared, then drops the saved copy.
				RecentQuakes = PreFilteredQuakes ?? RecentQuakes;
				PreFilteredQuakes = null;
				gridView.Adapter = new ImageAdapter ( Activity, RecentQuakes);

			} else if (newFilter.Length >= 2) {

				// The full list is saved only on the first filtering step, so each later keystroke
				// filters from the full list. Deleting characters therefore widens the results
				// again.
				if (PreFilteredQuakes == null)
					PreFilteredQuakes = RecentQuakes;
			
				// Name and Source match on a substring, while Country, ShakeMap and MTFM must
				// match the whole text, ignoring case. A null Source or null code field counts as
				// no match.
				RecentQuakes = PreFilteredQuakes.Where (x => x.Name.IndexOf(newFilter, StringComparison.OrdinalIgnoreCase) >= 0
					|| x.Source?.IndexOf(newFilter, StringComparison.OrdinalIgnoreCase) >= 0
					|| x.Country?.Equals(newFilter, StringComparison.OrdinalIgnoreCase) == true
					|| x.ShakeMap?.Equals(newFilter, StringComparison.OrdinalIgnoreCase) == true
					|| x.MTFM?.Equals(newFilter, StringComparison.OrdinalIgnoreCase) == true
					).ToList();

				gridView.Adapter = new ImageAdapter ( Activity, RecentQuakes);

			}

			UpdateTitle ();

		}


		#region View Quakes
		public static ListFragment Instance
		{
			get{ return _instance; }
			set{ _instance = value; }
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater) {
			
			inflater.Inflate (Resource.Menu.list_tab_menu, menu);

			// The order of these labels must follow SortByEnum's numeric values, because the
			// dialog's checked position is cast straight to SortByEnum.
			items = new string[] { _instance.Resources.GetString (Resource.String.sort_by_date), _instance.Resources.GetString (Resource.String.sort_by_magnitude), _instance.Resources.GetString (Resource.String.sort_by_distance), _instance.Resources.GetString (Resource.String.sort_by_depth), _instance.Resources.GetString (Resource.String.sort_by_most_reads) };

		}

		public override bool OnOptionsItemSelected (IMenuItem item) {

			if (item.ItemId == Resource.Id.menu_sort) {
				AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
				builder.SetTitle (Resource.String.sort_by_txt);

				// Preselects the current sort order in the dialog.
				var checkedItem = (int)SortBy;

				builder.SetSingleChoiceItems ( items, checkedItem, SortByListClicked);
				builder.SetPositiveButton (Resource.String.ok_txt, (ss, ee ) => {

					// If CustomFilter.Filter is null, the SortBy setter drops this choice.
					SortBy = (SortByEnum) ((ss as AlertDialog).ListView).CheckedItemPosition;

					// Reorders the list, then builds a new adapter so the grid shows the new
					// order.
					_instance.SortValues ();
					_instance.PrepareGrid ();
                    _instance.RefreshGrid();

                });
				builder.Show ();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}
		/// <summary>
		/// The choice is read only when OK is pressed, so clicks in the list do nothing here.
		/// </summary>
		private void SortByListClicked (object sender, DialogClickEventArgs eventargs) {
		}


		/// <summary>
		/// Flashes the tapped cell for 200 ms, switches the home view to index 1, and hands
		/// MapFragment a one-item list.
		/// </summary>
		async void GridOnItemClick (object sender, AdapterView.ItemClickEventArgs itemClickEventArgs) {

			itemClickEventArgs.View.SetBackgroundColor(Android.Graphics.Color.LightGray);
			await Task.Delay (200);
			itemClickEventArgs.View.SetBackgroundColor(Android.Graphics.Color.White);

			HomeView.Instance.ListItemClicked(1);

			// Position indexes RecentQuakes, which is the list every adapter here is built from.
			var quake = RecentQuakes [itemClickEventArgs.Position];
			var mapList = new List<QuakeInfo>();
			mapList.Add (quake);
			MapFragment.Values = mapList;

			FlurryAgent.LogEvent ("Invoked Locate feature" );

		}

		void RefreshGrid ()
		{
			var gridView = (Android.Widget.GridView) Activity.FindViewById (Resource.Id.gridView);
			gridView.InvalidateViews ();
		}

		public override void OnResume () {
			base.OnResume ();

			// LoadData finishes later, so the steps below first act on the current list.
			if (MyPlace.IsUpdated)
				LoadData ();

			SortValues ();
			PrepareGrid ();
			SetUnitType ();
			RefreshGrid ();

		}
		public override void OnPause () {
			base.OnPause ();
		}

		void SortValues () {

			if (RecentQuakes == null)
				return;
			
			// Sorting is skipped when the order has not changed. It is also skipped when the list
			// is shorter than the repository count, for example 20 items against 50.
			if (_oldSortBy == SortBy || RecentQuakes.Count < ServiceRepository.GetRecentQuakesCount())
				return;

			switch (SortBy) {
			case SortByEnum.Date:
				// Date, magnitude and views sort largest first; distance and depth sort smallest
				// first.
				RecentQuakes = RecentQuakes.OrderByDescending(x =>x.TimeUtc).ToList();
				break;
			case SortByEnum.Magnitude:
				RecentQuakes = RecentQuakes.OrderByDescending(x =>x.Magnitude).ToList();
				break;
			case SortByEnum.Distance:
				RecentQuakes = RecentQuakes.OrderBy(x =>x.Distance).ToList();
				break;
			case SortByEnum.Depth:
				RecentQuakes = RecentQuakes.OrderBy(x =>x.Depth).ToList();
				break;
			case SortByEnum.Views:
				RecentQuakes = RecentQuakes.OrderByDescending(x =>x.Views).ToList();
				break;
			}

			_oldSortBy = SortBy;
		}

		public static SortByEnum SortBy {
			// With no filter loaded, the getter returns 0.
			get { return CustomFilter.Filter == null ? 0: CustomFilter.Filter.SortBy; }
			set {if (CustomFilter.Filter != null ) CustomFilter.Filter.SortBy =  value;}
		}

		public bool NeedsDataLoad () {
			// True if the sort changed while the list is shorter than the repository count. Also
			// true if the list is non-empty and the filter or place has changed.
			return (_oldSortBy != SortBy && RecentQuakes.Count < ServiceRepository.GetRecentQuakesCount())
				|| (RecentQuakes.Count > 0 && (CustomFilter.Filter.IsUpdated || MyPlace.IsUpdated));
		}

		public static void LoadCustomFilter () {

			CustomFilter.Filter = CustomFilter.GetCustomFilter ();
			// Resets paging to the first page of NumberOfItemsPerPage items.
			CustomFilter.Filter.StartIndex = 0;
			CustomFilter.Filter.NumberOfItems = CustomFilter.NumberOfItemsPerPage;
			CustomFilter.Filter.IsUpdated = false;
		}

		void LoadData () {

			// Location is read on the calling thread, before the worker starts.
			if (com.brilavan.utils.LocationHelper.IsLocationEnabled ()) {
				var latLng = com.brilavan.utils.LocationHelper.GetCurrentLocation ();
				QuakeInfo.CurrentLatitude = latLng.Latitude;
				QuakeInfo.CurrentLongitude = latLng.Longitude;
			}



			ThreadPool.QueueUserWorkItem (o => {

				try {

					// Activity is null once the fragment is detached, so the work is dropped.
					if (Activity == null)
						return;

					LoadCustomFilter ();

					AndHUD.Shared.Show (Activity,
						Resources.GetString (Resource.String.getting_recent_earthquakes_message) + "...",
						-1, MaskType.Clear, null);

					// The fetch runs on the worker thread, and the result is published to the
					// statics before the UI update.
					RecentQuakes = QuakesHelper.GetQuakesList(false);
					MapFragment.Values = RecentQuakes;

					Activity.RunOnUiThread (() => {

						UpdateTitle ();
						_oldSortBy = SortByEnum.None; // a fresh list is not sorted yet
						SortValues ();
						PrepareGrid ();
						AndHUD.Shared.Dismiss (Activity);

						// These flags are cleared only after a successful load, so a failure
						// leaves them set.
						CustomFilter.Filter.IsUpdated = false;
						MyPlace.IsUpdated = false;
						// Ends the pull-to-refresh indicator.
						Activity.FindViewById<PullToRefresharp.Android.Widget.GridView> (Resource.Id.gridView).OnRefreshCompleted ();

						if (RecentQuakes.Count == 0) {				
							MessageBoxHelper.Show (Activity, Resources.GetString (Resource.String.no_quakes_found));
						}

					});	


				} catch {
					// On any exception only the HUD is hidden, and the grid keeps its previous
					// contents.
					AndHUD.Shared.Dismiss (Activity);
				}

			});
		}

		static void SetUnitType() {
			var unitType = com.brilavan.utils.Setting.GetSetting ("unit_type");
			// Kilometers is the default; only the exact setting "Miles" switches units.
			QuakeInfo.CurrentUnits = UnitEnum.Kilometers;
			if (unitType == "Miles")
				QuakeInfo.CurrentUnits = UnitEnum.Miles;
		}

		void PrepareGrid () {

			if (RecentQuakes == null)
				return;

			var gridView = Activity.FindViewById<Android.Widget.GridView> (Resource.Id.gridView);
			gridView.Adapter = new ImageAdapter ( Activity, RecentQuakes);

		}

		void UpdateTitle () {

			Activity.Title = Resources.GetString (Resource.String.recent_earthquakes_txt);
			if (RecentQuakes != null ) {
				// Appends the count, for example " [42]" for 42 quakes.
				Activity.Title += string.Format(" [{0}]", RecentQuakes.Count);
			}
		}

		public int RecentQuakesCount {
			get { return ServiceRepository.GetRecentQuakesCount(); }
			// Assignments are discarded; the value always comes from ServiceRepository.
			set {}
		}
	#endregion

	}

}
