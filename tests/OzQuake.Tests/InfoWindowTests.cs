/*
 * Checks the map marker info window through scripted device runs: the cut title, views and felt
 * counts, the tensor and tsunami icons, the Felt it and share buttons, the favourite star, the
 * info link and the tsunami screen. Counts on screen are compared with what the service reports
 * for the same quake under /api/quakes/{id}/views or feltits. Tests that reuse one DeviceRun play
 * twice on the same data folder, so the second play sees what the first saved.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace OzQuake.Tests
{
    public class InfoWindowTests
    {
        /// <summary>
        /// Gesture that taps the Sumatra quake's marker, used by most tests.
        /// </summary>
        const string Sumatra = "marker Off the west coast of northern Sumatra";

        /// <summary>
        /// Parses group 1 of the nth match as an int; throws if there are fewer matches.
        /// </summary>
        static int Count(string output, string pattern, int nth = 0) => int.Parse(Regex.Matches(output, pattern)[nth].Groups[1].Value);

        /// <summary>
        /// Reads a single count for a quake from the service.
        /// </summary>
        static int Service(int id, string what) => (int)TestHost.GetJson($"/api/quakes/{id}/{what}");

        [Fact]
        public void MarkerShowsTheInfoWindowWithCutTitleViewsFeltItsTensorAndTsunami()
        {
            // Two markers in one run: Lake Muir first, then Sumatra.
            var output = new DeviceRun().Play("nav nav_map", "marker Near Lake Muir", "screen", Sumatra, "screen");
            // Everything before the last info window dump belongs to Lake Muir; the rest is
            // Sumatra's.
            var muir = output.Substring(0, output.LastIndexOf("info window of"));
            // The long title is cut and ends in three dots.
            Assert.Contains("map_alert_customtitle: \"Near Lake Muir, Western Australia, 31 km ENE of Walpole in the Shire o...\"", muir);
            Assert.Matches("fav_24_off(?s).*ic_info(?s).*textSource: \"GA\"", muir);
            Assert.Contains("map_custom_tensorbutton: (no image)", muir);
            Assert.DoesNotContain("map_custom_tsunami", muir);
            // On-screen views and felt counts match the service's counts for quake 1014.
            Assert.Equal(Service(1014, "views"), Count(muir, "textViews: \"(\\d+)\""));
            Assert.Equal(Service(1014, "feltits"), Count(muir, "Felt it: (\\d+)"));
            // The Sumatra window has the tsunami icon and a tensor bitmap, both of which Lake Muir
            // lacked.
            Assert.Matches("map_custom_tsunami: image wavemark\\s+map_custom_tensorbutton: bitmap", output.Substring(muir.Length));
        }

        [Fact]
        public void FeltItSharesThenCountsAndTappedAgainUncounts()
        {
            // One DeviceRun, so both plays share the data folder and the felt state.
            var run = new DeviceRun();
            // Tapping Felt it opens a share dialog; choice 1 is the SMS route.
            var output = run.Play("nav nav_map", Sumatra, "screen", "tap btnFelt", "choose 1", "button positive", "back", "screen");
            // The first count read is from the screen before the tap.
            int before = Count(output, "Felt it: (\\d+)");
            Assert.Contains("dialog shown: Share via", output);
            Assert.Contains("extra sms_body=I just felt this Earthquake: Off the west coast", output);
            // After the tap the button shows one more with the pressed background, and the service
            // count rose by one.
            Assert.Contains("Felt it: " + (before + 1) + "\" bg googleplus_button_pressed", output);
            Assert.Equal(before + 1, Service(1008, "feltits"));
            // A second tap on the same quake in a later play takes the felt back without asking to
            // share, showing the raised count first and then the original one.
            output = run.Play("nav nav_map", Sumatra, "screen", "tap btnFelt", "screen");
            Assert.Contains("Felt it: " + (before + 1) + "\" bg googleplus_button_pressed", output);
            Assert.Contains("Felt it: " + before + "\" bg googleplus_button_normal", output);
            Assert.DoesNotContain("Share via", output);
            Assert.Equal(before, Service(1008, "feltits"));
        }

        [Fact]
        public void ShareLeavesByEmailSmsOrChooserWithTextAndLink()
        {
            // The first share is dismissed with back; then choices 0, 1 and 2 pick email, SMS and
            // the system chooser.
            var output = new DeviceRun().Play("nav nav_map", Sumatra, "tap btnShare", "back", "tap btnShare", "choose 0", "button positive", "back",
                "tap btnShare", "choose 1", "button positive", "back", "tap btnShare", "choose 2", "button positive", "back");
            const string text = "Earthquake: Off the west coast of northern Sumatra at ";
            // The extra prints its newline as backslash-n, and Regex.Escape makes the pattern
            // match those two characters and the link's dots literally.
            const string link = "Magnitude: 7.4\\nhttps://earthquake.usgs.gov/earthquakes/eventpage/us7000q0ab";
            Assert.Matches("action=android.intent.action.SENDTO, data=mailto:, .*TEXT=" + text + ".*" + Regex.Escape(link), output);
            Assert.Matches("type=vnd.android-dir/mms-sms, extra sms_body=" + text + ".*" + Regex.Escape(link), output);
            Assert.Matches("action=android.intent.action.SEND, type=text/plain, .*TEXT=" + text + ".*" + Regex.Escape(link), output);
        }

        [Fact]
        public void StarSavesAFavouriteKeptAfterRestartListedAndOpenedThenRemoves()
        {
            // Two plays on one data folder: the first stars the quake and restarts, the second
            // un-stars it.
            var run = new DeviceRun();
            var output = run.Play("nav nav_map", Sumatra, "tap map_custom_favbutton", "restart", "nav nav_favorites", "screen", "tap gridview 0", "screen");
            Assert.Contains("gridview GridView 1 rows", output);
            Assert.Contains("txtQuakeName \"Off the west coast of northern Sumatra\"", output);
            // Opening the favourite centres the map on the quake at zoom 6; the trailing \s keeps
            // fav_24 from matching fav_24_off.
            Assert.Matches("camera 2.31,95.91 zoom 6(?s).*info window of \"Off the west coast of northern Sumatra\":\\s+map_custom_favbutton: image fav_24\\s", output);
            output = run.Play("nav nav_map", Sumatra, "tap map_custom_favbutton", "screen", "nav nav_favorites", "screen");
            Assert.Contains("map_custom_favbutton: image fav_24_off", output);
            // Un-starring leaves the favourites grid empty.
            Assert.Contains("gridview GridView 0 rows", output);
        }

        [Fact]
        public void InfoButtonOpensTheLinkWhoseBrowserMenuLeavesAndTsunamiIconOpensTsunamiInfo()
        {
            // The info button opens the quake's link in a web view, the browser menu item sends it
            // out of the app, and two backs return to the map before the tsunami icon is tapped.
            var output = new DeviceRun().Play("nav nav_map", Sumatra, "tap map_custom_infobutton", "screen", "menu menu_browser", "back", "back",
                Sumatra, "tap map_custom_tsunami", "screen");
            Assert.Contains("webView WebView url https://earthquake.usgs.gov/earthquakes/eventpage/us7000q0ab", output);
            Assert.Contains("intent leaves the app: action=android.intent.action.VIEW, data=https://earthquake.usgs.gov/earthquakes/eventpage/us7000q0ab", output);
            Assert.Contains("activity started: TsunamiInfo", output);
            Assert.Contains("tsunami_name_text_view TextView \"Off the west coast of northern Sumatra\"", output);
        }
    }
}
