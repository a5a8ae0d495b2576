/*
 * Shows the settings screen as a preference fragment inside an activity and answers app-wide
 * questions about in-app purchases. The fragment awaits billing setup and loads the preference
 * XML. It then fills summaries and click handlers for map type, units, the custom filter, map
 * options and ad removal. Between resume and pause it listens for shared-preference changes and
 * refreshes the map type, unit and filter entries. Purchase results reach the activity first,
 * which passes them to the fragment and then to the billing helper.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using com.brilavan.utils;
using Flurry.Analytics;
using OzQuake.Helpers;

namespace OzQuake
{
	[Activity(Label = "@string/settings", ParentActivity = typeof(HomeView))]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "OzQuake.HomeView")]
	public class SettingsActivity : BaseActivity
	{
		public class MapOptionsFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
		{
			/// <summary>
			/// Billing setup is awaited before the preferences are built, so the price and purchase
			/// lookups in UpdateRemoveAds run only after the setup call returns.
			/// </summary>
			public override async void OnCreate(Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);

				Action successStart = async () => { };
				await InAppBillingHelper.StartSetupAsync(Activity, successStart);

				Log.Info("args", "Arguments: " + Arguments);
				// The Update methods below look preferences up by key and return early when one is
				// missing, so the XML must be loaded first.
				AddPreferencesFromResource(Resource.Xml.prefs);
				UpdateMapType();
				UpdateUnitType();
				UpdateFilter();
				UpdateMapOptions();
				UpdateRemoveAds();
			}

		    private void UpdateFilter()
		    {
		        var preference = (Preference)FindPreference("custom_filter");
		        if (preference == null)
		            return;

		        // Reloads the stored filter values first, so the summary reflects changes made on
		        // the filter screen. This method runs from OnResume and on every preference
		        // change.
		        LoadFilterSettings();

		        try
		        {
		            preference.Summary = CustomFilter.Filter.IsStandard()
		                ? Resources.GetString(Resource.String.standard)
		                : Resources.GetString(Resource.String.modified);
                    // This runs again on every preference change, so the handler is removed before it is added.
                    preference.PreferenceClick -= FilterClicked;
                    preference.PreferenceClick += FilterClicked;
                }
                catch (Exception)
                {
                }
            }

		    /// <summary>
		    /// Brings CustomFilter.Filter up to date with the saved filter settings.
		    /// </summary>
		    internal static void LoadFilterSettings()
		    {
                // All three numbers are parsed before any field is assigned. A parse failure
                // therefore leaves the filter as it was, and the exception is caught and ignored.
                try
                {
                    var depth = int.Parse(Setting.GetSetting("filter_depth"));
                    var distance = int.Parse(Setting.GetSetting("filter_distance"));
                    var magnitude = int.Parse(Setting.GetSetting("filter_magnitude"));
                    var source = Setting.GetSetting("filter_source_");

                    // IsUpdated is only ever set to true here and never cleared. For example, a
                    // stored magnitude of 4 against a current 3 sets it, while identical values
                    // leave it unchanged.
                    if (CustomFilter.Filter.Depth != depth
                        || CustomFilter.Filter.Distance != distance
                        || CustomFilter.Filter.Magnitude != magnitude
                        || CustomFilter.Filter.Source != source)
                        CustomFilter.Filter.IsUpdated = true;

                    CustomFilter.Filter.Depth = depth;
                    CustomFilter.Filter.Distance = distance;
                    CustomFilter.Filter.Magnitude = magnitude;
                    CustomFilter.Filter.Source = source;
                }
                catch (Exception)
                {
                }
		    }

		    private void FilterClicked(object sender, EventArgs e)
		    {
                var intent = new Intent(Activity, typeof(CustomFilterActivity));
                StartActivity(intent);
		        FlurryAgent.LogEvent("Opened Custom Filter Screen");
            }

		    private void UpdateMapOptions()
		    {
		        // This private method is called only from OnCreate, so the click handler is
		        // attached once per fragment.
		        var preference = (Preference)FindPreference("map_options");
		        if (preference == null)
		            return;

		        preference.PreferenceClick += MapOptionsClicked;
		    }

		    private void UpdateBonusPack()
		    {
		        var preference = (Preference)FindPreference("bonus_pack");
		        if (preference == null)
		            return;

                // Owning the pack already covers ad removal, so both entries are removed together.
                if (IsBonusPackItemPurchased())
		        {
                    PreferenceScreen.RemovePreference(preference);
                    PreferenceScreen.RemovePreference(FindPreference("remove_ads"));

                    return;
                }

                var price = InAppBillingHelper.GetProductLocalizedPrice(InAppPurchasePackProductId);
		        // When the price is null or empty, the title has no price suffix. Otherwise a
		        // space and the formatted "then" string are appended.
		        if (!string.IsNullOrEmpty(price))
		            price = " " + string.Format(Resources.GetString(Resource.String.then), price);
		        preference.Title = Resources.GetString(Resource.String.bonus_pack2) + price;

		        preference.PreferenceClick += BonusPackClicked;
		    }

            /// <summary>
            /// The event is logged once the purchase call returns, whatever its outcome. Success is
            /// logged separately in OnActivityResult.
            /// </summary>
            private async void BonusPackClicked(object sender, EventArgs e)
		    {
                await InAppBillingHelper.BuyProductAsync(InAppPurchasePackProductId, Activity);
                FlurryAgent.LogEvent("Pressed Bonus Pack button");
            }

            private void UpdateRemoveAds()
            {
                var preference = (Preference)FindPreference("remove_ads");
                if (preference == null)
                    return;

                // IsAdFreeItemPurchased is also true when the bonus pack is owned, so this entry
                // is removed in that case too.
                if (IsAdFreeItemPurchased())
                {
                    PreferenceScreen.RemovePreference(preference);
                    return;
                }

                var price = InAppBillingHelper.GetProductLocalizedPrice(InAppPurchaseAdFreeProductId);
                if (!string.IsNullOrEmpty(price))
                    price = " " + string.Format(Resources.GetString(Resource.String.then), price);
                preference.Title = Resources.GetString(Resource.String.remove_ads) + price;

                preference.PreferenceClick += RemoveAdsClicked;
            }

            private async void RemoveAdsClicked(object sender, EventArgs e)
            {
                await InAppBillingHelper.BuyProductAsync(InAppPurchaseAdFreeProductId, Activity); 
                FlurryAgent.LogEvent("Pressed Remove Ads button");
            }

            private void MapOptionsClicked(object sender, EventArgs e)
            {
                var intent = new Intent(Activity, typeof(MapOptionsActivity));
                StartActivity(intent);
                FlurryAgent.LogEvent("Opened MapOptions Screen");
            }

            private void UpdateMapType()
            {
                var listPreference = (ListPreference)FindPreference("map_type");
                if (listPreference == null)
                    return;

                var currentType = Setting.GetSetting("map_type");
                // Any stored value other than Satellite or Hybrid, including null, shows the
                // Standard label.
                var entry = Android.App.Application.Context.Resources.GetString(Resource.String.standard);

                switch (currentType)
                {
                    case "Satellite":
                        entry = Android.App.Application.Context.Resources.GetString(Resource.String.satellite);
                        break;
                    case "Hybrid":
                        entry = Android.App.Application.Context.Resources.GetString(Resource.String.hybrid);
                        break;
                }
                listPreference.Summary = entry;
            }

            private void UpdateUnitType()
            {
                var listPreference = (ListPreference)FindPreference("unit_type");
                if (listPreference == null)
                    return;

                var currentUnits = Setting.GetSetting("unit_type");
                var unitsEntry = Android.App.Application.Context.Resources.GetString(Resource.String.kilometers);
                // Only the exact string Miles selects miles. Any other value, including null,
                // falls back to kilometers.
                if (currentUnits == "Miles")
                    unitsEntry = Android.App.Application.Context.Resources.GetString(Resource.String.miles);
                listPreference.Summary = unitsEntry;
                // The chosen unit applies at once, not only when a list screen resumes.
                QuakeInfo.CurrentUnits = currentUnits == "Miles" ? UnitEnum.Miles : UnitEnum.Kilometers;
            }

            //http://forums.xamarin.com/discussion/7093/has-anybody-created-a-custom-preference
            public override void OnResume()
			{
				base.OnResume();
			 	PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).RegisterOnSharedPreferenceChangeListener(this); //Preserved attribute on listener delegate method needed
				// Refreshes the filter summary when the user returns from the filter screen, which
				// may have changed the stored values.
				UpdateFilter();
			}

			public override void OnPause()
			{
				base.OnPause();
                PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).UnregisterOnSharedPreferenceChangeListener(this); //https://bugzilla.xamarin.com/show_bug.cgi?id=23818
            }

			/// <summary>
			/// The key is not checked. Every change refreshes all three entries, and UpdateFilter
			/// also reloads the filter.
			/// </summary>
			public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
			{
				UpdateMapType();
				UpdateUnitType();
                UpdateFilter();
			}

			public override void OnDestroy()
			{
			    // Disconnects billing when the fragment is destroyed, pairing with the setup
			    // started in OnCreate.
			    InAppBillingHelper.Disconnect();		 
			    base.OnDestroy();
			}

		    public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		    {
		        base.OnActivityResult(requestCode, resultCode, data);
		        // Every result goes to the billing helper, whatever its code. Only a result of Ok
		        // logs the success event.
		        InAppBillingHelper.OnActivityResult(requestCode, resultCode, data);
		        if (resultCode == Result.Ok)
		        {
		            FlurryAgent.LogEvent("Purchase was successful");
		        }
		    }
		}

		/// <summary>
		/// Kept so the activity can forward purchase results to the fragment.
		/// </summary>
		private MapOptionsFragment _fragment;

		protected override int LayoutResource
		{
			get { return Resource.Layout.ActivitySettingsNew; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

		    _fragment = new MapOptionsFragment();

            // Replace puts the fragment into contentFrame, which is in the layout named by
            // LayoutResource.
            FragmentManager.BeginTransaction()
				.Replace(Resource.Id.contentFrame, _fragment)
				.Commit();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		    base.OnActivityResult(requestCode, resultCode, data);
            _fragment.OnActivityResult(requestCode, resultCode, data);
		}

        /// <summary>
        /// When true, IsBonusPackItemPurchased returns true without asking the billing helper, and
        /// so does IsAdFreeItemPurchased.
        /// </summary>
        public static bool UnlockForTesting { get; set; }

        public static bool IsAdFreeItemPurchased()
        {
            // The bonus pack covers ad removal, so it is checked first.
            if (IsBonusPackItemPurchased())
                return true;

            var isPurchased = InAppBillingHelper.IsItemPurchased(InAppPurchaseAdFreeProductId);
            return isPurchased; 
        }

        public static bool IsAlertItemPurchased()
        {
            // FREE
            return true;
        }


        public static bool IsFilterItemPurchased()
        {
            // FREE
            return true;
        }

        /// <summary>
        /// The pack counts as owned if it was bought, or if all three separate items were bought.
        /// For example, owning ad removal and alerts but not filters gives false.
        /// </summary>
        public static bool IsBonusPackItemPurchased()
        {
            if (UnlockForTesting)
                return true;
            return InAppBillingHelper.IsItemPurchased(InAppPurchasePackProductId)
                || (InAppBillingHelper.IsItemPurchased(InAppPurchaseAdFreeProductId)
                    && InAppBillingHelper.IsItemPurchased(InAppPurchaseAlertProductId)
                    && InAppBillingHelper.IsItemPurchased(InAppPurchaseFilterProductId));
        }
        /// <summary>
        /// These product identifiers are used for price lookups, purchase checks and buy requests
        /// through the billing helper.
        /// </summary>
        public static string InAppPurchasePackProductId = "com.brilavan.ozquake.pack";

        // Remove Ads
        public static string InAppPurchaseAdFreeProductId = "com.brilavan.ozquake.adfree";

        // Advanced Filter
        public static string InAppPurchaseFilterProductId = "com.brilavan.ozquake.filters";

        // Alert
        public static string InAppPurchaseAlertProductId = "com.brilavan.ozquake.alerts";

    }
}
