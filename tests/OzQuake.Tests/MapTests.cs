/*
 * Checks the map screen through scripted device runs, reading its text dumps: quake and place
 * markers, circles, map type, a camera kept across screens, long-press places, the my-location
 * button, the legend dialog and the overlay layers. Tests that play twice on one DeviceRun rely on
 * the first play's settings and places staying in that data folder.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace OzQuake.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Returns the output from the last occurrence of the text, so earlier dumps cannot satisfy
        /// a check; Substring throws if the text is absent, as LastIndexOf gives -1.
        /// </summary>
        static string Last(string output, string from) => output.Substring(output.LastIndexOf(from));

        [Fact]
        public void MapShowsQuakesPlacesWithCirclesTheMapTypeAndKeepsTheCamera()
        {
            var device = new DeviceRun();
            // The first play only changes settings: map type choice 1 and filter distance choice
            // 3, with the location near Sydney.
            device.Play("location -33.87 151.21", "nav nav_map", "menu action_settings", "pref map_type", "choose 1",
                "pref custom_filter", "pref filter_distance", "choose 3");
            // The second play taps a marker, leaves for the list and returns; the camera stays on
            // the tapped quake.
            var output = device.Play("nav nav_map", "marker Bass Strait, Victoria", "nav nav_items", "nav nav_map", "screen");
            var map = Last(output, "map: ");
            // Map type choice 1 shows as satellite.
            Assert.StartsWith("map: camera -39.12,146.21 zoom 2, type satellite", map);
            Assert.Contains("marker \"Bass Strait, Victoria\" snippet \"1003\" at -39.12,146.21 icon bitmap 45x60 (4.6.png)", map);
            Assert.DoesNotContain("snippet \"1001\"", map); // Japan: beyond 1000 km
            Assert.Contains("marker \"My Place\" snippet \"Current Location\" at -33.87,151.21", map);
            // Two circles around the current location: 100000 m for the place's 100 km alert
            // distance and 1000000 m for the filter's 1000 km.
            Assert.Contains("circle at -33.87,151.21 radius 100000 m", map);
            Assert.Contains("circle at -33.87,151.21 radius 1000000 m", map);
        }

        [Fact]
        public void LongPressAddsANamedRegisteredPlaceKeptAfterRestart()
        {
            var device = new DeviceRun();
            // Long-press adds a place titled by its coordinates; the service registration later
            // carries the geocoded name.
            var output = device.Play("location -33.87 151.21", "nav nav_map", "longpress -37.81 144.96", "screen");
            Assert.Contains("marker \"My Place\" snippet \"Lat: -37.8100, Lon: 144.9600\" at -37.81,144.96", output);
            Assert.Contains("circle at -37.81,144.96 radius 100000 m", output);
            var token = Regex.Match(output, @"push token issued: (\S+)").Groups[1].Value;
            // Polls until the registration for this run's token holds the named place.
            Assert.True(TestHost.WaitFor(() => TestHost.GetJson("/api/devices").Any(d => (string)d["Token"] == token
                && d["Places"].Any(p => (string)p["Name"] == "Melbourne VIC, Australia"))));
            // A second play on the same data folder shows the name in the marker snippet in place
            // of the coordinates.
            output = device.Play("nav nav_map", "screen");
            Assert.Contains("marker \"My Place\" snippet \"Melbourne VIC, Australia\" at -37.81,144.96", output);
        }

        [Fact]
        public void MyLocationButtonMovesTheCameraToTheDevice()
        {
            // Before the button the camera is at the same default as a fresh map in the settings
            // test; after it, at the set location.
            var output = new DeviceRun().Play("location -33.87 151.21", "nav nav_map", "screen", "mylocation", "screen");
            Assert.Contains("map: camera 37.79787,-122.40253", output);
            Assert.StartsWith("map: camera -33.87,151.21", Last(output, "map: "));
        }

        [Fact]
        public void LegendDialogShowsColoursAlertsAndSymbolsAndCloses()
        {
            // Opens the legend from the crosshair menu, dumps it, then closes it.
            var output = new DeviceRun().Play("nav nav_map", "menu action_crosshair", "screen", "tap btnClose", "screen");
            var legend = output.Substring(output.IndexOf("dialog \"Map Legend\""));
            // Row 7 of the legend is the 8.0+ magnitude icon, the same 45x60 size as the map
            // markers.
            Assert.Contains("[7] imageView1 bitmap 45x60 | textView1 \"Magnitude 8.0+\"", legend);
            Assert.Contains("textView1 \"Red alert\"", legend);
            Assert.Contains("textView1 \"Tide gauge\"", legend);
            // After closing, the last home dump has no legend.
            Assert.DoesNotContain("Map Legend", Last(output, "activity HomeView"));
        }

        [Fact]
        public void OverlaysShowTheirInfoAndHideWhenSwitchedOff()
        {
            // Toggles four overlay switches; played twice, it turns them on and then off again.
            string[] options = { "menu action_settings", "pref map_options", "pref show_boundaries", "pref show_volcanoes",
                "pref show_nuclear", "pref show_stations", "back", "back" };
            // Units are set to miles first so elevations print in feet; each overlay marker's info
            // button opens a web view that is dumped before going back.
            var output = new DeviceRun().Play(new[] { "nav nav_map", "menu action_settings", "pref unit_type", "choose 1", "back", "nav nav_items", "nav nav_map" }
                .Concat(options).Concat(new[] { "screen", "marker Etna", "tap map_custom_infobutton", "screen", "back",
                    "marker Fujisan", "tap map_custom_infobutton", "screen", "back", "marker Koeberg", "tap map_custom_infobutton",
                    "screen", "back" }).Concat(options).Concat(new[] { "screen" }).ToArray());
            var map = output.Substring(output.IndexOf("map: "));
            // Boundary polylines are counted per colour.
            Assert.Contains("polylines: 9 (#FF0000FF x2, #FF008000 x1", map);
            Assert.Contains("marker \"Etna\" snippet \"Recently active | Elevation: 11014 ft.\" at 37.748,14.999 icon drawable VolcanoActive", map);
            Assert.Contains("marker \"Fujisan\" snippet \"Volcano | Elevation: 12388 ft.\"", map);
            Assert.Contains("marker \"CNB Canberra, Australia\" snippet \"Elevation: 2133 ft.\"", map);
            Assert.Contains("marker \"Koeberg\" snippet \"Reactors: 2, capacity: 1860 MW.\"", map);
            Assert.Contains("webView WebView html \"Stratovolcano, Sicily, Italy. Frequent summit eruptions and lava flows, e.g. paroxysm #50 of 2021.\"", output);
            Assert.Contains("webView WebView url https://volcano.si.edu/volcano.cfm?vn=283030", output);
            Assert.Contains("webView WebView url https://en.wikipedia.org/wiki/Koeberg_Nuclear_Power_Station", output);
            // After switching off, the last map has 20 hidden markers and no polylines.
            map = Last(output, "map: ");
            Assert.Contains("hidden markers: 20", map);
            Assert.DoesNotContain("polylines", map);
        }
    }
}
