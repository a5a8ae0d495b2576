/*
 * Drives the app's main Google Map screen. Once the map is ready it restores the camera, applies
 * the chosen map type and asks for location permission, then draws earthquake markers and optional
 * layers for plate boundaries, volcanoes, nuclear plants, stations and the user's saved places.
 * Slow data is fetched on thread-pool threads, and the resulting marker or polyline options are
 * added to the map inside Activity.RunOnUiThread. Each optional layer keeps a prevShow flag, so
 * LoadMarkers, which runs from OnMapReady and again from each OnResume, only builds, hides or
 * reshows a layer when its preference has changed. Static fields such as Values, cameraPosition,
 * _instance and the cached data lists carry state across recreated views and are shared with the
 * list screen. Camera moves are saved to settings and read back on first start, and tapping an
 * info window opens a details screen chosen from the per-layer marker dictionaries.
 */
using AndroidX.Fragment.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using BrilaVan.Utils;
using Android.Content.Res;
using OzQuake.Repository;
using Flurry.Analytics;
using Android.App;
using Android.Gms.Ads;
using AndroidHUD;
using System.Threading;
using System.Drawing;
using com.brilavan.utils;
using Android.Preferences;
using Fragment = AndroidX.Fragment.App.Fragment;
using Color = System.Drawing.Color;
using Bitmap = Android.Graphics.Bitmap;
using Orientation = Android.Content.Res.Orientation;

namespace OzQuake
{
    /// <summary>
    /// The SupportMapFragment found in OnCreateView hands the GoogleMap back through OnMapReady.
    /// The drawing methods use map without a null check, so they rely on OnMapReady having already
    /// run.
    /// </summary>
    public class MapFragment : Fragment, IOnMapReadyCallback
    {
        /// <summary>
        /// Shared by every instance. OnPause stores the live camera here, and LoadRecentQuakes
        /// replaces it with a zoom-6 view of the selected quake.
        /// </summary>
        private static CameraPosition cameraPosition;
        /// <summary>
        /// Set in OnCreateView from the inflated layout, then given the map and a 39 dp value in
        /// OnMapReady.
        /// </summary>
        public static MapWrapperLayout MapWrapperLayout;
        /// <summary>
        /// Null until OnMapReady supplies it; OnResume returns early while it is still null.
        /// </summary>
        private GoogleMap map;
        /// <summary>
        /// Set only when OnCreateView receives exactly one quake in Values; LoadRecentQuakes then
        /// centres the camera on it and opens its info window.
        /// </summary>
        private QuakeInfo SelectedQuake;
        /// <summary>
        /// Each prevShow flag holds the layer state that was last applied. The matching loader
        /// compares it with the current preference and does nothing while the two agree.
        /// </summary>
        private bool prevShowVolcanoes;
        /// <summary>
        /// The loaders return without drawing while this is true.
        /// </summary>
        private bool isQueryRunning = false;
        private bool prevShowNuclear = false;
        private bool prevShowStations = false;
        /// <summary>
        /// Set to the fragment whose view was created last; Instance and Map read it.
        /// </summary>
        private static MapFragment _instance;
        /// <summary>
        /// Settings keys that MapCameraChanged writes and OnMapReady reads back to restore the
        /// camera on first start.
        /// </summary>
        private const string CurrentLocationCoordinates = "CurrentLocationCoordinates";
        private const string CurrentLocationZoom = "CurrentLocationZoom";
        /// <summary>
        /// Static cache of the full volcano list, filled on first use by LoadAllVolcanoes and
        /// reused by later instances.
        /// </summary>
        private static List<Volcano> AllVolcanoes;
        /// <summary>
        /// Converts density-independent pixels to device pixels, adding 0.5 so the int cast rounds
        /// to nearest. For example, 39 dp at density 1.5 gives 58.5 + 0.5 = 59 px.
        /// </summary>
        public static int getPixelsFromDp(Context context, float dp)
        {
            var scale = context.Resources.DisplayMetrics.Density;
            return (int)(dp * scale + 0.5f);
        }
        public void OnMapReady(GoogleMap googleMap)
        {
            // The adapter receives this fragment so that it can build info window content for the
            // markers drawn here.
            map = googleMap;            
            map.SetInfoWindowAdapter(new CustomInfoWindowAdapter(this));

            map.UiSettings.CompassEnabled = true;
            map.UiSettings.ZoomControlsEnabled = true;
            map.UiSettings.ZoomGesturesEnabled = true;

            if (map != null)
            {
                // These three handlers are detached in OnPause and attached again in OnResume.
                map.MyLocationButtonClick += MyLocationButtonClick;
                map.CameraChange += MapCameraChanged;
                map.MapLongClick += MapLongClicked;
                map.SetOnMapClickListener(new OnMapClickListener());
                // MapWrapperLayout is only set once OnCreateView has run, so the null-conditional
                // skips this call when it is missing.
                MapWrapperLayout?.Init(map, getPixelsFromDp(this.Context, 39));
            }

            // cameraPosition is static, so after the first start the camera comes back to the last position
            // saved in OnPause instead of the stored setting.
            if (cameraPosition == null)
            {
                // Fallback camera used when no position has been stored. A stored value replaces
                // each part independently.
                double lat = 37.797865;
                double lng = -122.402526;
                float zoom = 6;

                // Parsing with a fixed en-US culture matches the '.' decimal separator that
                // MapCameraChanged writes, whatever the device locale is.
                var culture = new System.Globalization.CultureInfo("en-US");

                string coordinates = Setting.GetSetting(CurrentLocationCoordinates);
                if (coordinates != null)
                {
                    // The stored form is "latitude;longitude", for example "12.5;-3.25". Each half
                    // is parsed separately, so a half that cannot be parsed keeps its default.
                    string[] latLng = coordinates.Split(';');

                    double coord;
                    if (double.TryParse(latLng[0], System.Globalization.NumberStyles.Float, culture, out coord))
                        lat = coord;
                    if (double.TryParse(latLng[1], System.Globalization.NumberStyles.Float, culture, out coord))
                        lng = coord;
                }

                string zoomSetting = Setting.GetSetting(CurrentLocationZoom);
                float parsedZoom = 0;
                // TryParse returns false for a missing (null) setting, and zoom then stays at 6.
                if (float.TryParse(zoomSetting, System.Globalization.NumberStyles.Float, culture, out parsedZoom))
                    zoom = parsedZoom;

                // With more than one quake to show, a zoom that is still exactly 6 (the default or
                // a stored 6) is widened to 2 for a near-world view. A stored zoom of 8, for
                // example, is kept.
                if (Values?.Count > 1 && zoom == 6)
                    zoom = 2;

                LatLng latlng = new LatLng(lat, lng);
                CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
                builder.Target(latlng);
                builder.Zoom(zoom);

				cameraPosition = builder.Build();
			}
            // MoveCamera jumps without animation, so the map opens directly at the restored or
            // default view.
            map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));

            SetMapType();

            // The callback runs once the user answers. Only a grant turns on the my-location layer
            // and copies the device position into QuakeInfo's static current-location fields.
            Android6PermissionsHelper.CheckPermissionAndRequestIfNotGranted(
                this != null ? this.Activity : null,
                new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation },
                PermissionRequestCode.FINE_AND_COURSE_LOCATION,
                "The app will be displaying earthquakes based on your current location. Grant permission?",
                granted =>
                {
                    if (granted)
                    {
                        map.MyLocationEnabled = true;
                        var location = LocationHelper.GetCurrentLocation();
                        QuakeInfo.CurrentLatitude = location.Latitude;
                        QuakeInfo.CurrentLongitude = location.Longitude;
                    }
                });

            // Drawing starts here on first start. Later resumes reach it through OnResume instead.
            LoadMarkers();

            // This refresh runs no matter how the permission request turns out, as long as
            // location services are switched on.
            if (LocationHelper.IsLocationEnabled())
            {
                var location = LocationHelper.GetCurrentLocation();
                QuakeInfo.CurrentLatitude = location.Latitude;
                QuakeInfo.CurrentLongitude = location.Longitude;
            }
        }

        /// <summary>
        /// Static access to the map of the fragment in _instance. It returns null when there is no
        /// instance or the map is not ready yet.
        /// </summary>
        public static GoogleMap Map
        {
            get
            {
                return Instance?.map;
            }
        }

        void SetMapType()
        {
            // Reads the "map_type" preference string. Any value other than "Satellite" or
            // "Hybrid", including an empty one, falls back to the normal map type.
            string maptype = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).GetString("map_type", string.Empty);
            int mapIndex = GoogleMap.MapTypeNormal;
            switch (maptype)
            {
                case "Satellite":
                    mapIndex = GoogleMap.MapTypeSatellite;
                    break;
                case "Hybrid":
                    mapIndex = GoogleMap.MapTypeHybrid;
                    break;
            }
            if (map != null)
                map.MapType = mapIndex;
        }

		/// <summary>
		/// For each layer, the Marker list is used to hide, show or remove markers. The dictionary
		/// maps Marker.Id to the data object behind that marker, and InfoWindowClicked looks it up
		/// there.
		/// </summary>
		List<Marker> volcanoMarkers = new List<Marker>();
		Dictionary<string, Volcano> volcanoMarkersData = new Dictionary<string, Volcano>();
		List<Marker> nuclearMarkers = new List<Marker>();
		Dictionary<string, Nuclear> nuclearMarkersData = new Dictionary<string, Nuclear>();
		List<Marker> stationsMarkers = new List<Marker>();
		Dictionary<string, Station> stationsMarkersData = new Dictionary<string, Station>();
		/// <summary>
		/// Saved-place markers and their radius circles, removed and rebuilt together by
		/// LoadMyPlaces.
		/// </summary>
		List<Marker> placeMarkers = new List<Marker>();
        List<Circle> placeCircles = new List<Circle>();
        /// <summary>
        /// LoadRecentQuakes adds nothing while this list is non-empty, so it must be cleared before
        /// quake markers can be redrawn.
        /// </summary>
        List<Marker> quakeMarkers = new List<Marker>();

        public MapFragment() : base()
        {
            // A retained instance is kept across configuration changes such as rotation, so the
            // marker lists and prevShow flags survive while the view is recreated.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Activity.Title = Resources.GetString(Resource.String.OzQuake);
            HasOptionsMenu = true;
            // Inflating without a parent leaves the layout parameters of the root view unset; the
            // returned view is attached by the fragment framework.
            View v = inflater.Inflate(Resource.Layout.MapView, null);
            MapWrapperLayout = v.FindViewById(Resource.Id.map_relative_layout) as MapWrapperLayout;

            var mapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.map) as SupportMapFragment;
            // The map arrives asynchronously through OnMapReady, which can happen after this
            // method has returned.
            mapFragment.GetMapAsync(this);
            AssetsHelper.ApplicationContext = MyApplication.AppContext;

            // Shown only once per install (see ShowMyPlacesMessage).
            ShowMyPlacesMessage();

            if (!com.brilavan.utils.ConnectivityHelper.IsNetworkConnected())
            {
                Activity.RunOnUiThread(() =>
                {
                    MessageBoxHelper.Show(Activity, "Is not connected to Internet!");
                });
            }

            // Instance and Map start pointing at this fragment only from here, after the view
            // exists.
            _instance = this;

            if (Values != null)
            {
                // A single quake in Values means one quake was opened. It becomes SelectedQuake,
                // and Values is widened to the recent-quake list so that the others are drawn
                // around it.
                if (Values.Count == 1)
                {
                    SelectedQuake = Values.FirstOrDefault();
                    Values = ListFragment.RecentQuakes;
                }

                // The banner starts unless the ad-free item has been purchased and unless Values
                // still holds a single quake after being widened.
                if (Values.Count != 1 && !SettingsActivity.IsAdFreeItemPurchased())
                    AdMobHelper.StartAdMob(v.FindViewById<LinearLayout>(Resource.Id.banner_layout), this.Activity);
            }

            return v;
        }        

        void ShowMyPlacesMessage()
        {
            // The stored "true" flag makes this message appear on the first open only.
            if (Setting.GetSetting("DisplayedMyPlacesMessageSettingName") == null)
            {
                string message = Resources.GetString(Resource.String.MyPlacesMessage);
                MessageBoxHelper.Show(Activity, message);
                Setting.SetSetting("DisplayedMyPlacesMessageSettingName", "true");
            }
        }

        /// <summary>
        /// Each Show property reads shared preferences on every access, so it reflects changes made
        /// in settings. The setters ignore their value.
        /// </summary>
        public bool ShowVolcanoes
        {
            get { return GetBooleanSetting("show_volcanoes"); }
            private set { }
        }

        public bool ShowNuclear
        {
            get { return GetBooleanSetting("show_nuclear"); }
            private set { }
        }


        public bool ShowStations
        {
            get { return GetBooleanSetting("show_stations"); }
            private set { }
        }

        /// <summary>
        /// Static list of quakes to draw, shared with other screens. LoadMarkers replaces it after
        /// a fresh download.
        /// </summary>
        public static List<QuakeInfo> Values { get; set; }

        /// <summary>
        /// Static cache of currently active volcanoes, filled once by LoadCurrentlyActiveVolcanoes.
        /// </summary>
        public static List<Volcano> ActiveVolcanoes = null;
        public static List<QuakeInfo> RecentQuakes = null;

        /// <summary>
        /// Removes each saved-place marker and circle from the map before emptying the lists, so no
        /// stale drawings remain.
        /// </summary>
        void RemoveMyPlaceAnnotations()
        {
            foreach (var marker in placeMarkers)
                marker.Remove();
            placeMarkers.Clear();

            foreach(var circle in placeCircles)
                circle.Remove();
            placeCircles.Clear();
        }

        /// <summary>
        /// Draws one saved place as a centred icon with its Display text as the snippet, then adds
        /// its radius circle. InfoWindowClicked recognises this marker by its title.
        /// </summary>
        void AddMyPlaceMarker(MyPlace item)
        {
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(item.Latitude, item.Longitude));
            markerOptions.SetTitle(Resources.GetString(Resource.String.MyPlaceItem));
            markerOptions.Anchor(0.5f, 0.5f);

            string snippet = item.Display;
            markerOptions.SetSnippet(snippet);

            int imgId = Resource.Drawable.menu_my_places;
            markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(imgId));

            var marker = map.AddMarker(markerOptions);
            placeMarkers.Add(marker);

			//  ADD radius circle:

			int radius = item.Distance ?? 100; // KM
			// Alpha values are out of 255: 128 gives a roughly half-opaque outline and 13 a fill
			// of about 5 percent. A place without a Distance gets a 100 km circle.
			Color strokeColor = Color.FromArgb(128, Color.Blue);
            Color fillColor = Color.FromArgb(13, Color.Blue);
            var circle = this.DrawCircle(new LatLng(item.Latitude, item.Longitude), radius, strokeColor, fillColor);
			placeCircles.Add(circle);

			// A positive distance filter adds a second, black circle of that radius around the
			// same place. Saved places therefore show one or two circles.
			if (CustomFilter.Filter.Distance > 0) { // filter distance

				radius = CustomFilter.Filter.Distance; // KM
				strokeColor = Color.FromArgb(128, Color.Black);
				fillColor = Color.FromArgb(13, Color.Black);
				circle = this.DrawCircle(new LatLng(item.Latitude, item.Longitude), radius, strokeColor, fillColor);
				placeCircles.Add(circle);

			}
		}

        /// <summary>
        /// The radius is given in kilometres and converted to metres for the map, so 100 becomes
        /// 100000. ToArgb produces the packed ARGB int that Android colour parameters use.
        /// </summary>
        Circle DrawCircle(LatLng position, int radiusInKm, Color strokeColor, Color fillColor)
        {
            var circleOptions = new CircleOptions();
            circleOptions.InvokeCenter(position);
            circleOptions.InvokeRadius(radiusInKm * 1000);
            circleOptions.InvokeStrokeColor(strokeColor.ToArgb());
            circleOptions.InvokeStrokeWidth(2);
            circleOptions.InvokeFillColor(fillColor.ToArgb());
            return map.AddCircle(circleOptions);
        }

        void LoadMyPlaces()
        {
            // Old saved-place drawings are cleared first, so even when the method returns early no
            // outdated markers stay on the map.
            RemoveMyPlaceAnnotations();

            var value = MyPlace.GetMyPlaces();
            if (value == null || isQueryRunning)
                return;

            foreach (var item in value)
            {
                AddMyPlaceMarker(item);
            }
        }

        /// <summary>
        /// Draws quake markers only once per cleared marker list. Options are built on a worker
        /// thread and added to the map on the UI thread.
        /// </summary>
        void LoadRecentQuakes()
        {
            if (Values == null || isQueryRunning)
                return;

            // Returning when markers already exist keeps repeated OnResume calls from drawing
            // duplicates.
            if (quakeMarkers != null && quakeMarkers.Count > 0)
                return;

            Activity.Title = Resources.GetString(Resource.String.OzQuake);
            if (Values != null)
            {
                // The title gets the count in brackets, so 25 quakes append " [25]".
                Activity.Title += " [" + Values.Count.ToString() + "]";
            }
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                List<MarkerOptions> markerOptions = new List<MarkerOptions>();
                foreach (QuakeInfo q in Values)
                {
                    bool bMarkerAdded = false;
                    // A quake is skipped when an existing marker, rounded to four decimals, equals
                    // its coordinates exactly.
                    foreach (var m in quakeMarkers)
                    {
                        if (Math.Round(m.Position.Latitude, 4) == q.Latitude && Math.Round(m.Position.Longitude, 4) == q.Longitude)
                        {
                            bMarkerAdded = true;
                            break;
                        }
                    }
                    if (!bMarkerAdded)
                    {
                        var markerOption = new MarkerOptions();
                        markerOption.SetPosition(new LatLng(q.Latitude, q.Longitude));
                        markerOption.SetTitle(q.Name);
                        // The quake ID goes into the snippet so that GetQuakeUrl and the
                        // selected-quake lookup below can find the quake again from its marker.
                        markerOption.SetSnippet(q.ID.ToString());

                        var img = GetQuakeIcon(q.Magnitude);
                        markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(img));
                        markerOptions.Add(markerOption);
                    }

                }
                // Markers and camera moves go through the UI thread, because the map may only be
                // changed from the main thread.
                Activity.RunOnUiThread(() =>
                {
                    foreach (var markerOption in markerOptions)
                    {
                        var marker = map.AddMarker(markerOption);
                        quakeMarkers.Add(marker);

                    }
                    // The selected quake is centred at zoom 6, and cameraPosition is updated too, so a later
                    // OnMapReady restores this view.
                    if (SelectedQuake != null)
                    {
                        double lat = SelectedQuake.Latitude;
                        double lng = SelectedQuake.Longitude;
                        float zoom = 6;
                        LatLng latlng = new LatLng(lat, lng);
                        CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
                        builder.Target(latlng);
                        builder.Zoom(zoom);
                        cameraPosition = builder.Build();
                        map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                        // Finds the marker of the selected quake by the ID that was stored in its
                        // snippet.
                        var marker = quakeMarkers.FirstOrDefault(x => x.Snippet == SelectedQuake.ID.ToString());

                        if (marker != null)
                        {
                            marker.ShowInfoWindow();
                            try
                            {
                                // In landscape the view has less height, so the camera shifts 1.8
                                // times the usual offset to leave room for the info window. Any
                                // failure here is ignored.
                                if (Activity.Resources.Configuration?.Orientation == Orientation.Landscape)
                                {
                                    CenterSelectedQuake(1.8);
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            // If the selected quake has no marker yet, one is drawn with the same
                            // icon and ID snippet as the others, and its info window is opened.
                            var markerOption = new MarkerOptions();
                            markerOption.SetPosition(new LatLng(SelectedQuake.Latitude, SelectedQuake.Longitude));
                            markerOption.SetTitle(SelectedQuake.Name);
                            markerOption.SetSnippet(SelectedQuake.ID.ToString());

                            var img = GetQuakeIcon(SelectedQuake.Magnitude);
                            markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(img));
                            marker = map.AddMarker(markerOption);
                            quakeMarkers?.Add(marker);
                            marker.ShowInfoWindow();
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Static icon cache keyed by the exact magnitude value, so each distinct magnitude decodes
        /// its file only once per process.
        /// </summary>
        static Dictionary<double, Bitmap> _icons = new Dictionary<double, Bitmap>();

        Bitmap GetQuakeIcon(double m)
		{
            // Magnitudes above 8 share the magnitude-8 icon. A 9.1, for example, is looked up and
            // cached as 8.
            if (m > 8)
                m = 8;

			if (!_icons.ContainsKey(m))
			{
				var img = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(m));
				_icons.Add(m, img);
			}
			return _icons[m];
		}

        /// <summary>
        /// Moves the camera so that the quake held by CustomInfoWindowAdapter.Quake sits below the
        /// centre of the screen. If the visible region spans 10 degrees of latitude and offsetK is
        /// 1.8, the centre goes 10 × 0.2 × 1.8 = 3.6 degrees north of the quake, leaving room above
        /// it for the info window.
        /// </summary>
        public void CenterSelectedQuake(double offsetK = 1)
        {
            try
            {
				if (Map != null)
				{
					var target = Map.CameraPosition.Target;
					var zoomLevel = Map.CameraPosition.Zoom;
					// Height of the visible region in degrees of latitude, taken before the move.
					var mapCenterLatDiff = (Map.Projection.VisibleRegion.LatLngBounds.Northeast.Latitude - Map.Projection.VisibleRegion.LatLngBounds.Southwest.Latitude);
					target.Latitude = target.Latitude + (mapCenterLatDiff * 0.2);
					Map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(CustomInfoWindowAdapter.Quake.Latitude + (mapCenterLatDiff * 0.2 * offsetK), CustomInfoWindowAdapter.Quake.Longitude)));
				}
			}
            catch (Exception ex)
            {

            }
        }

        public void HideAds()
        {
            // Hiding only happens once the ad-free item has been purchased.
            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                return;
            }

            if (this == null || this.Activity == null)
                return;

            // The banner is looked up in the hosting activity's view tree rather than in this
            // fragment's view.
            var bannerLayout = Activity.FindViewById<LinearLayout>(Resource.Id.banner_layout);
            bannerLayout.Visibility = ViewStates.Gone;

            FlurryAgent.LogEvent("Hiding Ads");
        }

        public static MapFragment Instance
        {
            get { return _instance; }
        }


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.map, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // An existing dialog with the "dialog" tag is removed first, so repeated taps do
                // not stack legend dialogs. Adding to the back stack lets the Back button close
                // the legend.
                case Resource.Id.action_crosshair:
                    var ft = FragmentManager.BeginTransaction();
                    var prev = FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);

                    var dialog = MapLegendFragment.NewInstance(null);
                    dialog.Show(ft, "dialog");
                    return true;

                case Resource.Id.action_settings:
                    // The settings screen changes the preferences that OnResume applies again
                    // through SetMapType and LoadMarkers.
                    Intent intent = new Intent(this.Activity, typeof(SettingsActivity));
                    StartActivity(intent);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Toggles the favourite state of Values[0], the quake shown when Values holds one item,
        /// then redraws the options menu to reflect the new state.
        /// </summary>
        void FavButtonTapped()
        {
            Console.WriteLine("FavButtonTapped");
            if (IsFavorite())
            {
                UserRepository.DeleteFavoriteQuake(Values[0]);
            }
            else
            {
                UserRepository.AddFavoriteQuake(Values[0]);
            }
            Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// A quake counts as favourite only when exactly one quake is shown and the repository
        /// finds it by its link.
        /// </summary>
        bool IsFavorite()
        {
            return Values != null && Values.Count == 1 && UserRepository.GetQuakeByLink(Values[0].Link) != null;
        }
        /// <summary>
        /// Loads or refreshes quakes and then runs every layer loader. The layer loaders run at
        /// once and do not wait for the quake download.
        /// </summary>
        void LoadMarkers()
        {
            // After a download, both ListFragment.RecentQuakes and Values point at the new list,
            // and the filter's IsUpdated flag is reset.
            if (ListFragment.Instance.NeedsDataLoad())
            {
                AndHUD.Shared.Show(this.Activity, Resources.GetString(Resource.String.LoadingMessage) + "...");
                System.Threading.ThreadPool.QueueUserWorkItem(o =>
                {
                    ListFragment.RecentQuakes = QuakesHelper.GetQuakesList(false);
                    Values = ListFragment.RecentQuakes;
                    CustomFilter.Filter.IsUpdated = false;

                    Activity.RunOnUiThread(() =>
                    {
                        // Old quake markers are removed and the list is cleared first, because
                        // LoadRecentQuakes draws nothing while quakeMarkers still holds items.
                        foreach (var m in quakeMarkers)
                        {
                            m.Remove();
                        }
                        quakeMarkers.Clear();
                        LoadRecentQuakes();
                        // The loading overlay is dismissed only after the new markers are queued.
                        // Without the download branch no overlay is shown.
                        AndHUD.Shared.Dismiss(this.Activity);
                    });
                });
            }
            else
            {
                LoadRecentQuakes();
            }
            LoadBoundaries();
            LoadAllVolcanoes();
            LoadMyPlaces();
            LoadNuclear();
            LoadStations();
        }

        public override void OnResume()
        {
            base.OnResume();

            // On the first resume the map is not ready yet, and OnMapReady does the drawing itself
            // once it arrives.
            if (Activity == null || map == null)
                return;

            SetMapType();

            // Called on each resume, so layer preferences changed in settings take effect when the
            // user returns.
            LoadMarkers();

            if (map != null)
            {
                // Attaches again the handlers that OnPause detached.
                map.MyLocationButtonClick += MyLocationButtonClick;
                map.CameraChange += MapCameraChanged;
                map.MapLongClick += MapLongClicked;
            }
            // Hides the banner if the ad-free item was bought while the screen was away.
            HideAds();
        }

        public override void OnPause()
        {
            base.OnPause();

            if (map != null)
            {
                // Saving the camera here lets the next OnMapReady reopen the map where the user
                // left it, ahead of the stored settings.
                cameraPosition = map.CameraPosition;
                map.MyLocationButtonClick -= MyLocationButtonClick;
                map.CameraChange -= MapCameraChanged;
                map.MapLongClick -= MapLongClicked;
            }
        }

        /// <summary>
        /// Maps a plate-boundary layer name to its line colour. Unknown names fall back to red.
        /// </summary>
        static Color GetColor(string style)
        {
            Color lineColor = Color.Red;
            switch (style)
            {
                case "Oceanic spreading ridge":
                    lineColor = Color.Red;
                    break;
                case "Oceanic transform fault":
                    lineColor = Color.Green;
                    break;
                case "Oceanic convergent boundary":
                    lineColor = Color.Magenta;
                    break;
                case "Continental transform fault":
                    lineColor = Color.Brown;
                    break;
                case "Continental rift boundary":
                    lineColor = Color.Yellow;
                    break;
                case "Continental convergent boundary":
                    lineColor = Color.White;
                    break;
                case "Subduction zone":
                    lineColor = Color.Blue;
                    break;
            }
            return lineColor;
        }

        /// <summary>
        /// Backed by the "show_boundaries" preference; the setter does nothing.
        /// </summary>
        public bool ShowPlateBoundaries
        {
            get { return GetBooleanSetting("show_boundaries"); }
            set { }
        }

        bool prevShowBoundaries = false;
        /// <summary>
        /// Boundary geometry is read from the database once and cached statically. The drawn
        /// polylines are kept so that switching off can remove them.
        /// </summary>
        static List<MyLayer> myLayers;
        static List<Polyline> polylines;

        void LoadBoundaries()
        {
            // Nothing changes while the preference matches what was last applied.
            if (prevShowBoundaries == ShowPlateBoundaries)
                return;

            if (!ShowPlateBoundaries)
            {
                // Switching off removes the polylines from the map and drops the list, so
                // switching on again rebuilds them from the cached layers.
                if (polylines != null)
                {
                    foreach (var p in polylines)
                        p.Remove();
                    polylines.Clear();
                    polylines = null;
                }  

                prevShowBoundaries = ShowPlateBoundaries;
                return;
            }

            prevShowBoundaries = ShowPlateBoundaries;            

            // The loading overlay stays up until the polylines are added on the UI thread.
            AndHUD.Shared.Show(this.Activity, Resources.GetString(Resource.String.LoadingMessage) + "...");
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                if (myLayers == null) {
                    myLayers = BoundariesRepository.GetPolyLinesFromDatabase();
                }

                // Each line of a layer becomes one PolylineOptions coloured by the layer's name, 5
                // px wide.
                var polylineOptions = new Dictionary<PolylineOptions, string>();
                polylines = new List<Polyline>();

                foreach (MyLayer layer in myLayers)
                {
                    string name = layer.Name;
                    foreach (MyLine line in layer.Lines)
                    {
                        PolylineOptions options = new PolylineOptions();
                        foreach (MyPoint point in line.Points)
                        {
                            // X is used as latitude and Y as longitude.
                            options.Add(new LatLng(point.X, point.Y));
                        }
                        options.InvokeColor(GetColor(name).ToArgb());
                        options.InvokeWidth(5);

                        polylineOptions.Add(options, name);
                    }
                }

                Activity.RunOnUiThread(() =>
                {
                    foreach (KeyValuePair<PolylineOptions, string> item in polylineOptions)
                    {
                        Polyline polyline = map.AddPolyline(item.Key);
                        polylines.Add(polyline);
                    }

                    AndHUD.Shared.Dismiss(this.Activity);
                }); 
            });
        }

        /// <summary>
        /// Shows, hides or builds the volcano layer to match the preference. Markers are built only
        /// once and afterwards only toggled visible or invisible.
        /// </summary>
        void LoadAllVolcanoes()
        {
            if (prevShowVolcanoes == ShowVolcanoes)
            {
                return;
            }

            prevShowVolcanoes = ShowVolcanoes;

            // Switching off only hides the markers, so switching back on is immediate and needs no
            // new query.
            if (!ShowVolcanoes)
            {
                foreach (var marker in volcanoMarkers)
                    marker.Visible = false;

                return;
            }

            prevShowVolcanoes = ShowVolcanoes;

            // Markers that already exist are shown again instead of being rebuilt.
            if (volcanoMarkers != null && volcanoMarkers.Count > 0)
            {
                foreach (var marker in volcanoMarkers)
                    marker.Visible = true;
                return;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // The full list is fetched once per process and kept in the static AllVolcanoes.
                if (AllVolcanoes == null)
                {
                    AllVolcanoes = VolcanoesHelper.GetAllVolcanoes();
                }
                if (AllVolcanoes == null || isQueryRunning)
                {
                    return;
                }


                var markerOptions = new Dictionary<MarkerOptions, Volcano>();

                foreach (Volcano item in AllVolcanoes)
                {

                    bool bMarkerAdded = false;
                    foreach (var m in volcanoMarkers)
                    {
                        // A volcano is skipped when an existing marker, rounded to two decimals,
                        // equals its coordinates exactly.
                        if (Math.Round(m.Position.Latitude, 2) == item.Latitude && Math.Round(m.Position.Longitude, 2) == item.Longitude)
                        {
                            bMarkerAdded = true;
                            break;
                        }
                    }
                    if (!bMarkerAdded)
                    {
                        string status = string.Empty;
                        if (!string.IsNullOrEmpty(item.Url))
                            status = Resources.GetString(Resource.String.MapTapForInformation);
                        var markerOption = new MarkerOptions();
                        markerOption.SetPosition(new LatLng(item.Latitude, item.Longitude));
                        markerOption.SetTitle(item.Name);

                        // Elevation is shown in metres, or converted to feet when the app's units
                        // are set to miles.
                        string units = Resources.GetString(Resource.String.UnitsMeters);
                        int num = item.Elevation;
                        if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
                        {
                            units = Resources.GetString(Resource.String.UnitsFeet);
                            num = QuakeInfo.ConvertMetersToFeet(num);
                        }
                        markerOption.SetSnippet(string.Format(Resources.GetString(Resource.String.VolcanoInfo), num, units));

                        markerOption.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.Volcano));
                        markerOption.Anchor(0.5f, 0.5f);
                        markerOptions.Add(markerOption, item);
                    }
                }

                // Each new marker's Id is stored against its Volcano so that InfoWindowClicked can
                // find the volcano's description or URL.
                Activity.RunOnUiThread(() =>
                {
                    foreach (var item in markerOptions)
                    {
                        var marker = map.AddMarker(item.Key);
                        volcanoMarkers.Add(marker);
                        volcanoMarkersData.Add(marker.Id, item.Value);
                    }

                    // Active volcanoes are matched only after all volcano markers exist, because
                    // matching changes those markers.
                    LoadCurrentlyActiveVolcanoes();
                });
            });
        }

        /// <summary>
        /// Marks volcano markers that lie close to an active volcano. The active list is fetched
        /// once on a worker thread, and the markers are changed on the UI thread.
        /// </summary>
        void LoadCurrentlyActiveVolcanoes()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                if (ActiveVolcanoes == null)
                {
                    ActiveVolcanoes = VolcanoesHelper.GetActiveVolcanoes();
                }

                if (ActiveVolcanoes == null || Activity == null || isQueryRunning)
                {
                    return;
                }

                Activity.RunOnUiThread(() =>
                {
                    foreach (var item in ActiveVolcanoes)
                    {
                        foreach (var m in volcanoMarkers)
                        {
                            // Distances are rounded to whole kilometres, so any marker within
                            // about 1.5 km of an active volcano counts as a match. The break means
                            // each active entry updates at most one marker.
                            if (IsTooClose(m.Position.Latitude, m.Position.Longitude, item.Latitude, item.Longitude, 1))
                            {
                                m.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.VolcanoActive));
                                m.Title = item.Name;
                                // The first snippet line is replaced by the recently-active text
                                // and the rest is kept. For example, "A\nB" becomes the
                                // recently-active text followed by "\nB".
                                var lines = m.Snippet.Split('\n').Skip(1).ToArray();
                                m.Snippet = Resources.GetString(Resource.String.RecentlyActivePlace) + "\n" + string.Join("\n", lines);

                                Volcano volcano = null;
                                // Copying the description into the marker's Volcano lets
                                // InfoWindowClicked show it as HTML instead of opening the volcano
                                // URL.
                                if (volcanoMarkersData.TryGetValue(m.Id, out volcano) && !string.IsNullOrEmpty(item.Description))
                                {
                                    volcano.Description = item.Description;
                                }

                                break;
                            }
                        }
                    }
                });
            });
        }
        /// <summary>
        /// Same show, hide or build pattern as the volcano layer, but without coordinate matching,
        /// so each call to the worker adds a marker for every record.
        /// </summary>
        void LoadNuclear()
        {
            if (prevShowNuclear == ShowNuclear)
            {
                return;
            }

            prevShowNuclear = ShowNuclear;

            if (!ShowNuclear)
            {
                foreach (var marker in nuclearMarkers)
                    marker.Visible = false;

                return;
            }

            if (nuclearMarkers != null && nuclearMarkers.Count > 0)
            {
                foreach (var marker in nuclearMarkers)
                    marker.Visible = true;

                return;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // The repository fills its Nuclear and Stations lists from the database.
                // LoadStations calls the same method again for its own layer.
                MoreDataRepository.LoadMoreDataFromDatabase();
                var value = MoreDataRepository.Nuclear;
                Console.WriteLine("Loaded nuclear: " + value.Count.ToString());

                if (value == null || isQueryRunning)
                {
                    return;
                }

                var markerOptions = new Dictionary<MarkerOptions, Nuclear>();

                foreach (Nuclear item in value)
                {
                    string status = string.Empty;
                    if (!string.IsNullOrEmpty(item.URL))
                        status = Resources.GetString(Resource.String.MapTapForInformation);
                    var markerOption = new MarkerOptions();
                    markerOption.SetPosition(new LatLng(item.Latitude, item.Longitude));
                    markerOption.SetTitle(item.Name);
                    // The snippet shows the plant's unit count and capacity through the
                    // NuclearInfo format string.
                    markerOption.SetSnippet(string.Format(Resources.GetString(Resource.String.NuclearInfo), item.Units, item.Capacity));
                    markerOption.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.Nuclear));
                    markerOption.Anchor(0.5f, 0.5f);
                    markerOptions.Add(markerOption, item);
                }

                // Storing each marker Id with its Nuclear record lets an info-window tap find the
                // plant's URL.
                Activity.RunOnUiThread(() =>
                {
                    foreach (var item in markerOptions)
                    {
                        var marker = map.AddMarker(item.Key);
                        nuclearMarkers.Add(marker);
                        nuclearMarkersData.Add(marker.Id, item.Value);
				    }
                });
            });
        }

        /// <summary>
        /// Great-circle distance in kilometres, using the haversine formula below.
        /// </summary>
        public static double GetDistanceKm(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude)
        {
            return GetDistanceHaversineKm(fromLatitude, fromLongitude, toLatitude, toLongitude);
        }

        /// <summary>
        /// Returns a whole number of kilometres on a sphere of radius 6371 km. One degree of
        /// longitude along the equator gives c ≈ 0.017453 radians, and 6371 × c ≈ 111.19, returned
        /// as 111.
        /// </summary>
        public static int GetDistanceHaversineKm(double lat1, double lon1, double lat2, double lon2)
        {
            int earthRadius = 6371;
            double dLat = ((lat2 - lat1)).ToRad();
            double dLon = ((lon2 - lon1)).ToRad();
            lat1 = (lat1).ToRad();
            lat2 = (lat2).ToRad();
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                        Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            // atan2 of the square roots gives the central angle between the two points and stays
            // stable for very close points.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return (int)Math.Round(earthRadius * c);
        }
        /// <summary>
        /// Because the distance is rounded first, a radius of 1 accepts points up to about 1.5 km
        /// apart.
        /// </summary>
        public static bool IsTooClose(double fromLatitude, double fromLongitude, double latitude, double longitude, double radiusKm)
        {
            return GetDistanceKm(fromLatitude, fromLongitude, latitude, longitude) <= radiusKm;
        }

        /// <summary>
        /// Same pattern as LoadNuclear, using the "show_stations" preference and the station
        /// records.
        /// </summary>
        void LoadStations()
        {
            if (prevShowStations == ShowStations)
                return;

            prevShowStations = ShowStations;

            if (!ShowStations)
            {
                foreach (var marker in stationsMarkers)
                    marker.Visible = false;

                return;
            }

            if (stationsMarkers != null && stationsMarkers.Count > 0)
            {
                foreach (var marker in stationsMarkers)
                    marker.Visible = true;

                return;
            }

            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                MoreDataRepository.LoadMoreDataFromDatabase();
                var value = MoreDataRepository.Stations;
                Console.WriteLine("Loaded stations: " + value.Count.ToString());

                if (value == null || isQueryRunning)
                    return;

                var markerOptions = new Dictionary<MarkerOptions, Station>();

                foreach (Station item in value)
                {
                    string status = string.Empty;
                    if (!string.IsNullOrEmpty(item.URL))
                        status = Resources.GetString(Resource.String.MapTapForInformation);
                    var markerOption = new MarkerOptions();
                    markerOption.SetPosition(new LatLng(item.Latitude, item.Longitude));
                    markerOption.SetTitle(item.Name);

                    string units = Resources.GetString(Resource.String.UnitsMeters);
                    int num = item.Elevation;
                    if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
                    {
                        units = Resources.GetString(Resource.String.UnitsFeet);
                        num = QuakeInfo.ConvertMetersToFeet(num);
                    }
                    // The elevation uses the same metre-to-feet rule as the volcano markers.
                    markerOption.SetSnippet(string.Format(Resources.GetString(Resource.String.StationInfo), num, units));

                    markerOption.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.station));
                    markerOption.Anchor(0.5f, 0.5f);
                    markerOptions.Add(markerOption, item);
                }

                Activity.RunOnUiThread(() =>
                {
                    foreach (var item in markerOptions)
                    {
                        var marker = map.AddMarker(item.Key);
                        stationsMarkers.Add(marker);
                        stationsMarkersData.Add(marker.Id, item.Value);
                    }
                });
            });
        }


        /// <summary>
        /// A long press saves a new, unnamed place at that point, then draws its marker and circles
        /// at once without reloading all places.
        /// </summary>
        void MapLongClicked(object sender, GoogleMap.MapLongClickEventArgs e)
        {
            var point = e.Point;
            var myPlace = new MyPlace(string.Empty, point.Latitude, point.Longitude);

            MyPlace.AddMyPlace(myPlace);
            AddMyPlaceMarker(myPlace);

            FlurryAgent.LogEvent("Added My Place using LongPressGesture");
        }

        /// <summary>
        /// Picks what to open for a tapped info window. Saved places jump to the places list;
        /// otherwise the nuclear, station and volcano records are tried in that order, and then the
        /// quake link.
        /// </summary>
        public void InfoWindowClicked(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var title = e.Marker.Title;
            string url = string.Empty;
            string html = string.Empty;

            // Saved-place markers are recognised by their title, which AddMyPlaceMarker sets to
            // this same string.
            if (e.Marker.Title == Resources.GetString(Resource.String.MyPlaceItem))
            {
                HomeView.Instance.ListItemClicked(4);
                return;
            }

            // A layer is searched only while its preference is on, and each later layer is tried
            // only when no URL has been found yet.
            if (ShowNuclear)
            {
                Nuclear nuclear = null;
                if (nuclearMarkersData.TryGetValue(e.Marker.Id, out nuclear))
                {
                    url = nuclear.URL;
                }
            }

            if (ShowStations && string.IsNullOrEmpty(url))
            {
                Station station = null;
                if (stationsMarkersData.TryGetValue(e.Marker.Id, out station))
                {
                    url = station.URL;
                }
            }

            if (ShowVolcanoes && string.IsNullOrEmpty(url))
            {
                Volcano volcano = null;
                if (volcanoMarkersData.TryGetValue(e.Marker.Id, out volcano))
                {
                    // A volcano that received a description from the active list shows that
                    // description as HTML; otherwise its own URL is used.
                    if (!string.IsNullOrEmpty(volcano.Description))
                    {
                        html = volcano.Description;
                    } else
                    {
                        url = volcano.Url;
                    }
                }
            }

            // Quake markers carry the quake ID as their snippet, so the link is looked up through
            // it. Other markers simply find no match.
            if (string.IsNullOrEmpty(url))
            {
                url = GetQuakeUrl(e.Marker.Snippet);
            }

            // InfoActivity receives both extras, one of which may be empty, and opens only when
            // there is something to show.
            if (!string.IsNullOrEmpty(url) || !string.IsNullOrEmpty(html)) {
                var intent = new Intent(this.Activity, typeof(InfoActivity));
                intent.PutExtra("Url", url);
				intent.PutExtra("Html", html);
				StartActivity(intent);
                FlurryAgent.LogEvent("Opened Info screen");
            }
        }

        void MapCameraChanged(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            // Camera moves are not saved while a single quake is shown, so opening one quake does
            // not overwrite the stored map position.
            if (MapFragment.Values?.Count == 1)
                return;

            var culture = new System.Globalization.CultureInfo("en-US");

            // Written as "latitude;longitude" with en-US formatting so that OnMapReady can parse
            // it back on any locale.
            var target = map.CameraPosition.Target;
            string coordinates = target.Latitude.ToString(culture) + ";" + target.Longitude.ToString(culture);
            Setting.SetSetting(CurrentLocationCoordinates, coordinates);

            var zoom = map.CameraPosition.Zoom;
            Setting.SetSetting(CurrentLocationZoom, zoom.ToString(culture));
        }

        /// <summary>
        /// Builds the text for a quake's info window. The two resource strings are joined into one
        /// format string, filled with local time, magnitude, depth and the unit name.
        /// </summary>
        string GetQuakeSnippet(QuakeInfo quake)
        {
            var units = Resources.GetString(Resource.String.UnitsKm);
            var depth = quake.Depth;
            // Depth is stored in kilometres and converted when the app's units are set to miles.
            if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
            {
                units = Resources.GetString(Resource.String.UnitsMi);
                depth = QuakeInfo.ConvertKilometersToMiles(depth);
            }

            string snippet = Resources.GetString(Resource.String.QuakeUrl) + Resources.GetString(Resource.String.MapTapForInformation);
            return string.Format(snippet, quake.TimeUtc.ToLocalTime().ToString("dd MMM yyyy HH:mm"), quake.Magnitude, depth, units);
        }

        /// <summary>
        /// Finds the quake whose ID, as a string, equals the marker snippet. It returns null when
        /// no quake matches, including for snippets of other marker types.
        /// </summary>
        string GetQuakeUrl(string snippet)
        {
            var quake = Values.FirstOrDefault(x => x.ID.ToString() == snippet);
            if (quake != null)
                return quake.Link;

            return null;
        }

        void MyLocationButtonClick(object sender, GoogleMap.MyLocationButtonClickEventArgs args)
        {
            LatLng loc = null;
            // The map's own location fix is used first; LocationHelper is the fallback when the
            // map has none yet.
            if (map.MyLocation != null)
            {
              loc = new LatLng(map.MyLocation.Latitude, map.MyLocation.Longitude);
            }
            else
            {
              loc = LocationHelper.GetCurrentLocation();
            }

            if (loc != null)
                map.MoveCamera(CameraUpdateFactory.NewLatLng(loc));
        }


        /// <summary>
        /// Writes synchronously with Commit, so GetBooleanSetting sees the new value straight away.
        /// </summary>
        public static void SetBooleanSetting(string name, bool value)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext).Edit();
            editor.Remove(name);
            editor.PutBoolean(name, value);
            editor.Commit();
        }

        /// <summary>
        /// A missing preference reads as false, so every layer starts switched off until the user
        /// enables it.
        /// </summary>
        public static bool GetBooleanSetting(string name)
        {
            return PreferenceManager.GetDefaultSharedPreferences(MyApplication.AppContext).GetBoolean(name, false);
        }
    }
}
