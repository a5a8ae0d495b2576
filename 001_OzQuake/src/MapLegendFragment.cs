/*
 * Builds a dialog legend for the quake map with three grids: magnitude markers, alert colors and
 * other map symbols. Each grid gets its own list of NameAndImage entries, each pairing a localized
 * label with a decoded bitmap, plus a NameAndImageAdapter bound to the hosting Activity. Magnitude
 * icons are read from files whose paths MarkerGenerator supplies, while alert and symbol icons
 * come from app drawables. The dialog closes when the Close button is pressed or the user taps
 * outside it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Flurry.Analytics;
using QuakeXamarin.Core;

namespace OzQuake
{
    public class MapLegendFragment : AndroidX.Fragment.App.DialogFragment
    {
        public MapLegendFragment()
        {
            // Keeps the fragment instance across configuration changes such as rotation instead of
            // recreating it.
            RetainInstance = true;
        }

        /// <summary>
        /// Use this factory rather than the constructor: it applies the no-title dialog style and
        /// stores the caller's bundle as Arguments.
        /// </summary>
        public static MapLegendFragment NewInstance(Bundle bundle)
        {
            MapLegendFragment frag = new MapLegendFragment();

            frag.SetStyle((int)DialogFragmentStyle.NoTitle, 0);

            frag.Arguments = bundle;
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The dialog already exists when OnCreateView runs, so its title and outside-touch
            // behavior can be set here.
            Dialog.SetTitle(Resources.GetString(Resource.String.map_legend));
            Dialog.SetCanceledOnTouchOutside(true);

            HasOptionsMenu = true;

            // The three grids and the Close button are all looked up inside this inflated view.
            var view = inflater.Inflate(Resource.Layout.MapLegend, null);

            //magnitude legend
            var items = new List<NameAndImage>
            {
                new NameAndImage {
                // Each band label joins the localized word for magnitude with a range, so band N
                // covers N.0 to N.9 and takes its icon from GetIconFileNameForMagnitude(N). The
                // eighth band is open-ended at 8.0 and above.
                Name = Resources.GetString(Resource.String.magnitude) + " 1.0 - 1.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(1))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 2.0 - 2.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(2))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 3.0 - 3.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(3))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 4.0 - 4.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(4))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 5.0 - 5.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(5))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 6.0 - 6.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(6))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 7.0 - 7.9",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(7))},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.magnitude) + " 8.0+",
                Image = BitmapFactory.DecodeFile(MarkerGenerator.GetIconFileNameForMagnitude(8))},
            };

            // Each grid gets its own adapter over its own list, so the three legends stay
            // independent even though the items variable is reused.
            var gridView = view.FindViewById<GridView>(Resource.Id.magnitude_grid_view);
            gridView.Adapter = new NameAndImageAdapter(Activity, items);

            //alert legend
            items = new List<NameAndImage>
            {
                new NameAndImage {
                // Alert levels use location-marker drawables in seven states: green, yellow, red,
                // death, prehistoric, dormant, and grey for no data.
                Name = Resources.GetString(Resource.String.green),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_green)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.yellow),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_yellow)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.red),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_red)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.death),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_death)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.prehistoric),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_dog)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.dormant),
                Image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_your_location_dormant)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.nodata),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_your_location_grey)},
            };
            // items now holds the alert list; the magnitude grid still keeps the earlier list
            // through its own adapter.
            gridView = view.FindViewById<GridView>(Resource.Id.alert_grid_view);
            gridView.Adapter = new NameAndImageAdapter(Activity, items);

            //symbols legend
            items = new List<NameAndImage>
            {
                new NameAndImage {
                // The symbols section pairs the quake marker, the wave and tide maximum marks, a
                // tide icon and a shindo icon with their localized names.
                Name = Resources.GetString(Resource.String.quake),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.your_location)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.wave_max),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.wavemark)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.tide_max),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.tidemark)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.tide),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_high_tide)},

                new NameAndImage {
                Name = Resources.GetString(Resource.String.shindo),
                Image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.shindo_3)},
            };

            gridView = view.FindViewById<GridView>(Resource.Id.symbols_grid_view);
            gridView.Adapter = new NameAndImageAdapter(Activity, items);

            //close
            var closeBtn = view.FindViewById<Button>(Resource.Id.btnClose);
            // Dismiss closes the dialog and removes the fragment.
            closeBtn.Click += (a, b) =>
            {
                Dismiss();
            };

            return view;
        }
    }
}
