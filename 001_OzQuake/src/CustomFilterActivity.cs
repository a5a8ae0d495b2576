/*
 * Edits the custom filter's magnitude, distance, depth and sources through a preference screen
 * hosted in the activity's content frame. The fragment waits for billing setup, inflates
 * filter_preferences, then fills each preference's summary from the stored settings; a
 * shared-preference listener, active only between OnResume and OnPause, refreshes those summaries
 * after every change. Once the filter item is bought, the reset entry becomes live and writes a
 * default filter back to the settings. The list-preference subclasses build their dialog entries
 * and values in code and preselect the row that matches the stored setting.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Flurry.Analytics;
using OzQuake.Helpers;
using Android.Runtime;
using com.brilavan.utils;

namespace OzQuake
{
    [Activity(Label = "@string/title_custom_filter", ParentActivity = typeof(SettingsActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "OzQuake.SettingsActivity")]
    public class CustomFilterActivity : BaseActivity
    {
        /// <summary>
        /// Kept so that activity results can be forwarded to this same fragment instance.
        /// </summary>
        private FilterSettingsFragment _fragment;
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.main;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _fragment = new FilterSettingsFragment();
            FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, _fragment).Commit();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes results on so the fragment's own handler can give them to the billing helper.
            _fragment.OnActivityResult(requestCode, resultCode, data);
        }

        public class FilterSettingsFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
        {
            public async override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                // The setup callback runs UpdateResetFilter again, so the reset entry can reflect
                // the purchase state once billing is ready.
                Action act = () => { UpdateResetFilter(); };
                await InAppBillingHelper.StartSetupAsync(Activity, act);

                Android.Util.Log.Info("args", "Arguments: " + Arguments);
                // Summaries can only be filled after the preferences are inflated here.
                AddPreferencesFromResource(Resource.Xml.filter_preferences);
                UpdateFilterSettings();
                UpdateResetFilter();
            }

            private void UpdateResetFilter()
            {
                // Returns early when the preference is absent, which also covers the setup
                // callback if it runs before the preferences are inflated.
                var preference = FindPreference("reset_filter");
                if (preference == null)
                {
                    return;
                }

                // Without the purchase, the entry keeps its resource-defined title and summary and
                // gets no reset handler.
                if (SettingsActivity.IsFilterItemPurchased())
                {
                    preference.Title = Resources.GetString(Resource.String.ResetFilter);
                    preference.Summary = string.Empty;
                    // Removing the handler before adding it keeps a single subscription, even
                    // though this runs from both OnCreate and the billing callback.
                    preference.PreferenceClick -= ResetFilterClicked;
                    preference.PreferenceClick += ResetFilterClicked;
                }
            }

            /// <summary>
            /// Starts buying the filter product with the host activity, then logs the attempt once
            /// the await returns.
            /// </summary>
            async void PurchasePreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
            {
                await InAppBillingHelper.BuyProductAsync(SettingsActivity.InAppPurchaseFilterProductId, Activity);
                FlurryAgent.LogEvent("Started to purchase custom filter");
            }

            /// <summary>
            /// Refreshes all four summaries from the stored settings; it is called at creation,
            /// after a reset and on every preference change.
            /// </summary>
            private void UpdateFilterSettings()
            {
                UpdateMagnitude();
                UpdateDistance();
                UpdateDepth();
                UpdateSource();
            }

            private void ResetFilterClicked(object sender, EventArgs e)
            {
                // There is nothing to reset when the filter already equals the standard one. The
                // choices made on this screen reach CustomFilter.Filter first.
                SettingsActivity.MapOptionsFragment.LoadFilterSettings();
                if (CustomFilter.Filter.IsStandard())
                {
                    return;
                }

                // A new CustomFilter carries the default values, which are then written to the
                // same setting keys the summaries read, so the screen and the stored settings
                // agree.
                CustomFilter.Filter = new CustomFilter();
                Setting.SetSetting("filter_depth", CustomFilter.Filter.Depth.ToString());
                Setting.SetSetting("filter_distance", CustomFilter.Filter.Distance.ToString());
                Setting.SetSetting("filter_magnitude", CustomFilter.Filter.Magnitude.ToString());
                // Source is stored under filter_source_, a key distinct from the filter_source
                // preference, and UpdateSource reads this same key.
                Setting.SetSetting("filter_source_", CustomFilter.Filter.Source);
                UpdateFilterSettings();
                CustomFilter.Filter.IsUpdated = true;
                FlurryAgent.LogEvent("Reset Filter");
            }

            private void OfferPurchase()
            {
                // Starts the purchase only on a yes answer.
                Action<bool> response = async (bool flag) =>
                   {
                       if (flag)
                       {
                           await InAppBillingHelper.BuyProductAsync(SettingsActivity.InAppPurchaseFilterProductId, Activity);
                       }
                   };
                var price = InAppBillingHelper.GetProductLocalizedPrice(SettingsActivity.InAppPurchaseFilterProductId);
                // An empty or missing price leaves the message's placeholder empty; otherwise it
                // becomes a space plus the formatted cost text.
                if (!string.IsNullOrEmpty(price))
                {
                    price = " " + string.Format(Resources.GetString(Resource.String.InAppPurchaseCost), price);
                }
                string title = Resources.GetString(Resource.String.Info);
                string message = Resources.GetString(Resource.String.InAppPurchaseCustomFilterMessage);
                string displayMessage = string.Format(message, price);
                MessageBoxHelper.Show(Activity, response, displayMessage, title, MessageBoxButton.YesNo);
            }

            /// <summary>
            /// Shows the preference's existing dialog; the null-conditional calls skip senders that
            /// are not dialog preferences or have no dialog yet.
            /// </summary>
            void OnFilterPreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
            {
                (sender as DialogPreference)?.Dialog?.Show();
            }

            private void UpdateMagnitude()
            {
                var magnitudePreference = (ListPreference)FindPreference("filter_magnitude");

                if (magnitudePreference == null)
                {
                    return;
                }
                // Without the purchase, an explicit click handler is attached that shows the
                // dialog.
                if (!SettingsActivity.IsFilterItemPurchased())
                {
                    magnitudePreference.PreferenceClick += OnFilterPreferenceClick;
                }

                // An empty stored value is shown as 1; a stored "4" becomes "4 " followed by the
                // minimum-magnitude text.
                string magnitude = Setting.GetSetting("filter_magnitude");
                if (string.IsNullOrEmpty(magnitude))
                {
                    magnitude = "1";
                }
                string magnitudeSummary = magnitude + " " + Application.Context.Resources.GetString(Resource.String.MinMag);
                magnitudePreference.Summary = magnitudeSummary;
            }

            private void UpdateDistance()
            {
                var distancePreference = (ListPreference)FindPreference("filter_distance");
                if (distancePreference == null)
                {
                    return;
                }
                if (!SettingsActivity.IsFilterItemPurchased())
                {
                    distancePreference.PreferenceClick += OnFilterPreferenceClick;
                }

                string distance = Setting.GetSetting("filter_distance");
                string distanceSummary = Application.Context.Resources.GetString(Resource.String.AnyDistance);
                int distanceValue = 0;
                // Non-numeric, zero or negative values keep the any-distance text; "500" becomes
                // the formatted 500 in the current units.
                if (int.TryParse(distance, out distanceValue) && distanceValue > 0)
                {
                    distanceSummary = DistancePreference.GetDistanceText(distanceValue);
                }
                distancePreference.Summary = distanceSummary;
            }

            private void UpdateDepth()
            {
                var depthPreference = (ListPreference)FindPreference("filter_depth");
                if (depthPreference == null)
                {
                    return;
                }
                if (!SettingsActivity.IsFilterItemPurchased())
                {
                    depthPreference.PreferenceClick += OnFilterPreferenceClick;
                }

                string depth = Setting.GetSetting("filter_depth");
                string depthSummary = Application.Context.Resources.GetString(Resource.String.AnyDepth);
                int depthValue = 0;
                // Same rule as distance: only a positive number is formatted, so "35" goes through
                // GetDepthText(35).
                if (int.TryParse(depth, out depthValue) && depthValue > 0)
                {
                    depthSummary = DepthPreference.GetDepthText(depthValue);
                }
                depthPreference.Summary = depthSummary;
            }

            private void UpdateSource()
            {
                var sourcePreference = (MultiSelectListPreference)FindPreference("filter_source");
                if (sourcePreference == null)
                {
                    return;
                }
                if (!SettingsActivity.IsFilterItemPurchased())
                {
                    sourcePreference.PreferenceClick += OnFilterPreferenceClick;
                }

                string source = Setting.GetSetting("filter_source_");
                string sourceSummary = Application.Context.Resources.GetString(Resource.String.ViewAllSources);
                // Sources are stored separated by semicolons and shown with commas, so "A;B"
                // displays as "A, B"; an empty value shows the all-sources text.
                if (!string.IsNullOrEmpty(source))
                {
                    sourceSummary = source.Replace(";", ", ");
                }
                // The default selection is a set that holds the single "All Sources" value.
                Android.Runtime.JavaSet<string> defaultValues = new Android.Runtime.JavaSet<string>();
                defaultValues.Add("All Sources");
                sourcePreference.SetDefaultValue(defaultValues);
                sourcePreference.Summary = sourceSummary;
            }

            public override void OnResume()
            {
                base.OnResume();
                // Registering here and removing in OnPause confines change callbacks to the time
                // the fragment is resumed.
                PreferenceManager.GetDefaultSharedPreferences(Application.Context).RegisterOnSharedPreferenceChangeListener(this);
            }

            public override void OnPause()
            {
                base.OnPause();
                PreferenceManager.GetDefaultSharedPreferences(Application.Context).UnregisterOnSharedPreferenceChangeListener(this);
            }

            public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
            {
                // Any key change triggers a full summary refresh, not only changes to the filter
                // keys.
                UpdateFilterSettings();
            }

            public override void OnDestroy()
            {
                // Releases the billing connection set up in OnCreate.
                InAppBillingHelper.Disconnect();
                base.OnDestroy();
            }

            public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Purchase results go to the billing helper; the success event is logged for any
                // Ok result.
                InAppBillingHelper.OnActivityResult(requestCode, resultCode, data);
                if (resultCode == Result.Ok)
                {
                    FlurryAgent.LogEvent("Purchase was successful");
                }
            }
        }
    }

    /// <summary>
    /// A list preference whose entries, values and starting selection come from overridable hooks
    /// instead of XML, applied each time the dialog view is created.
    /// </summary>
    public class MyListPreference : ListPreference
    {
        public MyListPreference(Android.Content.Context context, Android.Util.IAttributeSet attrs)
           : base(context, attrs)
        {
        }

        public MyListPreference(Android.Content.Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Entries and entry values are set before SetValueIndex, because that call picks the value
        /// at the index from the entry values.
        /// </summary>
        protected override Android.Views.View OnCreateDialogView()
        {
            Android.Widget.ListView view = new Android.Widget.ListView(Context);
            view.Adapter = GetAdapter();

            var entries = GetMyEntries();
            SetEntries(entries);
            var entryValues = GetMyEntryValues();
            SetEntryValues(entryValues);

            int index = GetInitializeIndex();
            SetValueIndex(index);
            return view;
        }

        protected Android.Widget.IListAdapter GetAdapter()
        {
            // Uses the platform's single-choice row layout.
            return new Android.Widget.ArrayAdapter(Context, Android.Resource.Layout.SelectDialogSingleChoice);
        }

        /// <summary>
        /// Base hooks return null and index 0; each subclass here overrides all three.
        /// </summary>
        protected virtual string[] GetMyEntries()
        {
            return null;
        }

        protected virtual string[] GetMyEntryValues()
        {
            return null;
        }

        protected virtual int GetInitializeIndex()
        {
            return 0;
        }
    }

    public class MagnitudePreference : MyListPreference
    {
        public MagnitudePreference(Android.Content.Context context, Android.Util.IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public MagnitudePreference(Android.Content.Context context)
            : base(context)
        {
        }

        protected override string[] GetMyEntries()
        {
            // Labels for magnitudes 1 to 8, in the same order as GetMyEntryValues.
            string[] magnitudeStrings = new string[8];
            for (int i = 0; i < 8; i++)
            {
                magnitudeStrings[i] = (i + 1).ToString() + " " + Application.Context.Resources.GetString(Resource.String.MinMag);
            }
            return magnitudeStrings;
        }

        protected override string[] GetMyEntryValues()
        {
            string[] magnitudes = new string[8];
            for (int i = 0; i < 8; i++)
            {
                magnitudes[i] = (i + 1).ToString();
            }
            return magnitudes;
        }

        protected override int GetInitializeIndex()
        {
            var magnitudes = GetMyEntryValues();
            string setting = Setting.GetSetting("filter_magnitude");
            // A missing or unlisted setting selects index 3, the value "4"; a stored "6" selects
            // index 5.
            if (string.IsNullOrEmpty(setting) || !magnitudes.Contains(setting))
            {
                return 3;
            }
            return System.Array.IndexOf(magnitudes, setting);
        }
    }

    public class DistancePreference : MyListPreference
    {
        public DistancePreference(Android.Content.Context context, Android.Util.IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public DistancePreference(Android.Content.Context context)
            : base(context)
        {
        }

        protected override string[] GetMyEntries()
        {
            // Position 0 is the any-distance label, matching value "0"; the other labels are
            // formatted from the same kilometre numbers used as values.
            return new string[6]
            {
                Application.Context.Resources.GetString(Resource.String.AnyDistance),
                GetDistanceText(100), GetDistanceText(500), GetDistanceText(1000), GetDistanceText(4000), GetDistanceText(10000)
            };
        }

        /// <summary>
        /// Converts to miles when that unit is active and has no zero case; the callers here pass
        /// only positive distances.
        /// </summary>
        public static string GetDistanceText(int distance)
        {
            string unitText = Application.Context.Resources.GetString(Resource.String.KilometersText);
            if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
            {
                unitText = Application.Context.Resources.GetString(Resource.String.MilesText);
                distance = QuakeInfo.ConvertKilometersToMiles(distance);
            }

            return $"{distance} {unitText} {Application.Context.Resources.GetString(Resource.String.near)}";
        }

        protected override string[] GetMyEntryValues()
        {
            return new string[6] { "0", "100", "500", "1000", "4000", "10000" };
        }

        protected override int GetInitializeIndex()
        {
            var distances = GetMyEntryValues();
            string setting = Setting.GetSetting("filter_distance");
            // A missing or unlisted setting selects index 0, any distance; a stored "1000" selects
            // index 3.
            if (string.IsNullOrEmpty(setting) || !distances.Contains(setting))
            {
                return 0;
            }
            return System.Array.IndexOf(distances, setting);
        }
    }

    public class DepthPreference : MyListPreference
    {
        public DepthPreference(Android.Content.Context context, Android.Util.IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public DepthPreference(Android.Content.Context context)
            : base(context)
        {
        }

        protected override string[] GetMyEntries()
        {
            // Position 0 is the any-depth label for value "0"; the rest format 35, 150 and 250
            // kilometres.
            return new string[4] { Application.Context.Resources.GetString(Resource.String.AnyDepth), GetDepthText(35), GetDepthText(150), GetDepthText(250) };
        }

        /// <summary>
        /// Same unit handling as GetDistanceText, with the depth suffix; in kilometre mode 150
        /// gives "150", the kilometre text and the depth text.
        /// </summary>
        public static string GetDepthText(int depth)
        {
            string unitText = Application.Context.Resources.GetString(Resource.String.KilometersText);
            if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
            {
                unitText = Application.Context.Resources.GetString(Resource.String.MilesText);
                depth = QuakeInfo.ConvertKilometersToMiles(depth);
            }

            return $"{depth} {unitText} {Application.Context.Resources.GetString(Resource.String.DeepUsedWithinSubstring)}";
        }

        protected override string[] GetMyEntryValues()
        {
            return new string[4] { "0", "35", "150", "250" };
        }

        protected override int GetInitializeIndex()
        {
            var depths = GetMyEntryValues();
            string setting = Setting.GetSetting("filter_depth");
            // A missing or unlisted setting selects index 0, any depth; a stored "250" selects
            // index 3.
            if (string.IsNullOrEmpty(setting) || !depths.Contains(setting))
            {
                return 0;
            }
            return System.Array.IndexOf(depths, setting);
        }
    }
}
