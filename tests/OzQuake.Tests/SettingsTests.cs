/*
 * Checks the settings screens, the custom filter, map options and the ad-free purchase. Most tests
 * use scripted device runs and read the dumps. The purchase test instead loads the app into this
 * process through Host, so the purchase can be recorded before the app boots.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AndroidHost;
using Plugin.InAppBilling;
using Xunit;

namespace OzQuake.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Regex.Escape makes the part match literally.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void SettingsShowSummariesAndTheUnpaidOfferBuysNothing()
        {
            // The unpaid offer starts a purchase flow that ends cancelled; units choice 1 and map
            // type choice 2 are picked before going back to the map and the list.
            var output = new DeviceRun().Play("nav nav_map", "menu action_settings", "screen", "pref remove_ads", "pref unit_type", "choose 1",
                "pref map_type", "choose 2", "screen", "back", "screen", "nav nav_items", "screen");
            Assert.Contains("pref map_type \"Map type\" summary \"Standard\"", output);
            Assert.Contains("pref custom_filter \"Custom filter\" summary \"Standard\"", output); // the defaults
            Assert.Contains("billing: purchase flow for com.brilavan.ozquake.adfree cancelled", output);
            // Checks after the last settings dump see the changed values.
            var after = output.Substring(output.LastIndexOf("activity SettingsActivity"));
            Assert.Contains("pref remove_ads \"Remove ads for $1.99\"", after);
            Assert.Contains("pref unit_type \"Units\" summary \"Miles\"", after);
            // Map type choice 2 is hybrid.
            Assert.Contains("map: camera 37.79787,-122.40253 zoom 2, type hybrid", after);
            // 24 km is 14.9 miles, shown 15.
            Assert.Contains("txtDepth \"15 mi\"", after); // 24 km
        }

        [Fact]
        public void CustomFilterOpensOnceKeepsAllSourcesApartResetsAndTheMapReloadsUnderIt()
        {
            // Opens the custom filter once, sets depth, resets, picks magnitude and sources in a
            // multi-choice dialog, goes back, and later resets from the settings screen.
            var output = new DeviceRun().Play("nav nav_map", "menu action_settings", "pref map_type", "choose 1", "pref map_type", "choose 0",
                "pref custom_filter", "pref filter_depth", "choose 2", "screen", "pref reset_filter", "pref filter_magnitude", "choose 3",
                "pref filter_source", "choose 1", "choose 3", "screen", "choose 0", "screen", "choose 1", "choose 3", "button positive", "screen",
                "back", "screen", "back", "screen", "menu action_settings", "pref custom_filter", "pref reset_filter", "back", "screen");
            // Parts after each settings dump: 0 follows leaving the filter, 1 follows the final
            // reset.
            var settings = output.Split("\nactivity SettingsActivity").Skip(1).ToArray();
            // Before the first settings dump the filter screen was started exactly once.
            Assert.Equal(1, Count(output.Substring(0, output.IndexOf("\nactivity SettingsActivity")), "activity started: CustomFilterActivity"));
            // Parts after each filter screen dump, in order.
            var screens = output.Split("activity CustomFilterActivity").Skip(1).ToArray();
            // Picking single sources clears All Sources; picking All Sources again checks it and
            // clears the single ones.
            Assert.Contains("[0] [ ] All Sources", screens[1]);
            Assert.Contains("filter_depth \"Depth\" summary \"150 km deep or shallower\"", screens[0]);
            Assert.Contains("[3] [x] European-Mediterranean Seismological Centre", screens[1]);
            Assert.Contains("[0] [x] All Sources", screens[2]);
            Assert.Contains("[1] [ ] U.S. Geological Survey", screens[2]);
            Assert.Contains("filter_depth \"Depth\" summary \"Any depth\"", screens[3]); // reset after 150 km
            Assert.Contains("filter_magnitude \"Magnitude\" summary \"4 and above\"", screens[3]);
            // The two chosen sources show as short codes joined by a comma.
            Assert.Contains("filter_source \"Sources\" summary \"USGS, EMSC\"", screens[3]);
            Assert.Contains("summary \"Modified\"", settings[0]);
            // With the filter modified, the home title shows 6 quakes.
            Assert.Contains("activity HomeView \"OzQuake [6]\"", settings[0]);
            Assert.Contains("summary \"Standard\"", settings[1]); // reset
        }

        [Fact]
        public void MapOptionsSwitchShowsVolcanoesOnTheMap()
        {
            // Turning the volcano switch on shows the Etna marker on the map.
            var output = new DeviceRun().Play("nav nav_map", "menu action_settings", "pref map_options", "pref show_volcanoes", "screen", "back", "back", "screen");
            Assert.Contains("pref show_volcanoes \"Volcanoes\" [x]", output);
            Assert.Contains("marker \"Etna\"", output.Substring(output.LastIndexOf("activity HomeView")));
        }

        [Fact]
        public void EveryAdPlaceShowsABannerWhileUnpaid()
        {
            // Five screens are dumped, each with one banner while no purchase is recorded.
            var output = new DeviceRun().Play("screen", "nav nav_map", "screen", "nav nav_tsunami", "screen", "nav nav_favorites", "screen", "nav nav_alerts", "screen");
            Assert.Equal(5, Count(output, "AdView [ad placeholder"));
        }

        /// <summary>In the app's own process: the test's own call records the purchase before the app starts.</summary>
        [Fact]
        public void BoughtAdFreeItemRemovesBannersAndTheOffer()
        {
            // Builds the app assembly's path from the test's bin folder, five levels up to the
            // root, keeping the configuration and framework folder names.
            TestHost.Start();
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var app = Path.Combine(bin.Parent.Parent.Parent.Parent.Parent.FullName, "stubs/Device/bin", bin.Parent.Name, bin.Name, "OzQuake.dll");
            // Recorded before boot, so the app starts ad-free.
            InAppBillingTestHooks.RecordPurchase("com.brilavan.ozquake.adfree");
            try
            {
                Host.Boot(Assembly.LoadFrom(app));
                var list = Host.Screen();
                Host.Nav("nav_map");
                Host.Menu("action_settings");
                var settings = Host.Screen();
                // The list loads in full with no ad, and the settings screen shows without the
                // remove-ads offer.
                Assert.Contains("gridView GridView 13 rows", list);
                Assert.DoesNotContain("AdView [ad", list);
                Assert.Contains("pref custom_filter", settings);
                Assert.DoesNotContain("remove_ads", settings);
            }
            finally
            {
                // Shutdown and clearing the purchase run even when a check fails, so the recorded
                // purchase does not reach other tests in the process.
                Host.Shutdown();
                InAppBillingTestHooks.ClearPurchases();
            }
        }
    }
}
