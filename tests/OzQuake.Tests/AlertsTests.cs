/*
 * Drives the app through scripted device runs to check the alert places screen: the place list,
 * search by name, each place's magnitude and distance settings, delete, push notifications and the
 * registration the service records for the device. Each test reads the run's printed output for
 * screen dumps and the push token. It then polls the service's /api/devices and /api/notifications
 * JSON until a record for that token shows the expected state, as the record can arrive after the
 * output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace OzQuake.Tests
{
    public class AlertsTests
    {
        /// <summary>
        /// Returns the first run of non-space characters after "push token issued: "; when no such
        /// line was printed, the failed match yields an empty string, which the token test asserts
        /// against.
        /// </summary>
        static string Token(string output) => Regex.Match(output, @"push token issued: (\S+)").Groups[1].Value;

        /// <summary>
        /// Polls the device list until a record with this token appears and returns it; if the wait
        /// gives up, the last poll left r null and that is returned.
        /// </summary>
        static JToken Registration(string token)
        {
            JToken r = null;
            // The assignment sits inside the predicate so the record found on the successful poll
            // is kept for the return.
            TestHost.WaitFor(() => (r = TestHost.GetJson("/api/devices").FirstOrDefault(d => (string)d["Token"] == token)) != null);
            return r;
        }

        [Fact]
        public void MyPlacesListTheCurrentLocationFirstAndAnUnnamedPlaceByItsCoordinatesAndRegisterItsAlertSettings()
        {
            // Sets the device location, long-presses an unnamed point on the map to add a place,
            // then on the alerts screen opens row 0 and picks magnitude choice 3 and distance
            // choice 2, confirming each dialog.
            var output = new DeviceRun().Play("location -33.87 151.21", "nav nav_map", "longpress -50 -140", "nav nav_alerts", "screen",
                "tap GridViewCategory 0", "tap placeMagnitudeTextView", "choose 3", "button positive", "tap placeDistanceTextView", "choose 2", "button positive");
            // Takes the text from the last dump of the place grid, so an earlier dump cannot
            // satisfy the check.
            var grid = output.Substring(output.LastIndexOf("GridViewCategory GridView"));
            // The current location is row 0; the long-pressed place has no name, so it is titled
            // by its coordinates at four decimals.
            Assert.Contains("2 rows\n        [0] title \"Current Location\"\n        [1] title \"Lat: -50.0000, Lon: -140.0000\"", grid);
            var token = Token(output);
            // The (int?) cast yields null while the place has no Distance yet, so the wait keeps
            // polling; distance choice 2 is stored as 500.
            Assert.True(TestHost.WaitFor(() => (int?)Registration(token)["Places"][0]["Distance"] == 500));
            var current = Registration(token)["Places"][0];
            // Row 0 of the screen is Places[0] of the registration, carrying the device latitude
            // and magnitude choice 3 stored as 4.
            Assert.Equal(("Current Location", -33.87, 4), ((string)current["Name"], (double)current["Latitude"], (int)current["Magnitude"]));
        }

        [Fact]
        public void SearchByNameAddsThePlace()
        {
            var output = new DeviceRun().Play("nav nav_alerts", "menu search_art", "type search_art Perth", "screen", "tap GridViewSearch 0", "screen");
            // Exactly one search hit is listed; tapping it appends the place as row 1 after the
            // current location.
            Assert.Contains("GridViewSearch GridView 1 rows\n        [0] title \"Perth WA, Australia\"", output);
            Assert.Contains("[1] title \"Perth WA, Australia\"", output.Substring(output.LastIndexOf("GridViewCategory GridView")));
        }

        [Fact]
        public void AlertSettingsAreSavedRegisteredKeptTestedAndTheDeleteClosesTheScreen()
        {
            // Adds Hobart, sets magnitude choice 4 and distance choice 2, sends a test alert, then
            // restarts the device and reopens the place to check the settings survived before
            // deleting it.
            var output = new DeviceRun().Play("nav nav_alerts", "menu search_art", "type search_art Hobart", "tap GridViewSearch 0",
                "tap GridViewCategory 1", "tap placeMagnitudeTextView", "choose 4", "button positive",
                "tap placeDistanceTextView", "choose 2", "button positive", "tap testButton",
                "restart", "nav nav_alerts", "tap GridViewCategory 1", "screen", "tap delete_button", "screen");
            var token = Token(output);
            // Only output after the restart counts, so the checks see stored values rather than
            // the ones just picked.
            var after = output.Substring(output.IndexOf("[device] restart"));
            Assert.Contains("activity AlertActivity \"Hobart TAS, Australia\"", after);
            // Magnitude choice 4 reads as 5 and above; distance choice 2 as 500 km.
            Assert.Contains("placeMagnitudeTextView TextView \"5 and above\"", after);
            Assert.Contains("placeDistanceTextView TextView \"500 km near\"", after);
            Assert.Contains("activity finished: AlertActivity", after);
            // After the delete the home grid is back to one row, the current location.
            Assert.Contains("GridViewCategory GridView 1 rows", after.Substring(after.LastIndexOf("activity HomeView")));
            // The test button leaves a notification record for this token marked Registered.
            Assert.True(TestHost.WaitFor(() => TestHost.GetJson("/api/notifications").Any(n => (string)n["Token"] == token && (bool)n["Registered"])));
            Assert.True(TestHost.WaitFor(() => Registration(token)["Places"].Count() == 1)); // after the delete: current location only
        }

        [Fact]
        public void PushPostsOnTheSoundsChannelNoneWithoutAlertAndOpensHomeViewWithTheExtras()
        {
            // Three pushes: one with a sound and text, one with text and sound none, one with only
            // a sound; the last gesture opens the notification.
            var output = new DeviceRun().Play("push alert=M5.1 near Sydney sound=raw/alert1.mp3 custom=1015",
                "push alert=Quiet sound=none", "push sound=raw/alert2.mp3", "notification");
            // The channel takes its name from the sound file, and the resource URI drops the .mp3;
            // the trailing comma pins where the URI ends.
            Assert.Contains("channel created: my_notification_channel_alert1 (OzQuake - Siren) sound android.resource://com.brilavan.ozquake/raw/alert1,", output);
            Assert.Contains("channel my_notification_channel_alert1, title \"OzQuake\", text \"M5.1 near Sydney\"", output);
            // sound=none gets its own silent channel rather than reusing the siren one.
            Assert.Contains("channel created: my_notification_channel_empty (OzQuake - None) no sound", output);
            Assert.Contains("channel my_notification_channel_empty, title \"OzQuake\", text \"Quiet\"", output);
            // The push without alert text posts nothing, so three pushes give two notifications.
            Assert.Equal(2, Regex.Matches(output, "notification posted").Count);
            // Opening the notification starts HomeView with ClearTop and NewTask and the extras of
            // the Quiet push, the last one posted.
            Assert.Contains("new intent to HomeView: component=OzQuake.HomeView, flags=ClearTop, NewTask, extra alert=Quiet, extra sound=none", output);
        }

        [Fact]
        public void TheNewTokenIsRegisteredAtStartAndAgainWithTheNextSave()
        {
            // Opens the current location and sends a test alert, goes back, then adds Wellington,
            // whose save registers the device again with both places.
            var output = new DeviceRun().Play("nav nav_alerts", "tap GridViewCategory 0", "tap testButton", "back",
                "menu search_art", "type search_art Wellington", "tap GridViewSearch 0");
            var token = Token(output);
            // Token is empty when the run printed no token line.
            Assert.NotEmpty(token);
            Assert.True(TestHost.WaitFor(() => TestHost.GetJson("/api/notifications").Any(n => (string)n["Token"] == token && (bool)n["Registered"])));
            JToken places = null;
            // places is captured inside the wait so the two-entry list is the one checked below.
            Assert.True(TestHost.WaitFor(() => (places = Registration(token)["Places"]).Count() == 2));
            Assert.Equal("Wellington, New Zealand", (string)places[1]["Name"]);
            // The added place carries the device token.
            Assert.Equal(token, (string)places[1]["Token"]);
        }
    }
}
