/*
 * Checks the tsunami screens by sending scripted commands to a DeviceRun and reading its text
 * output. Most tests start with the shared Open commands, add their own, and then look at the last
 * screen: the list contents, distance and date sorting, refresh, the info screen, and the browser
 * and map links. One test points TestHost.Port at a port with no listener to get an empty result,
 * and then restores it.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace OzQuake.Tests
{
    public class TsunamiTests
    {
        const string Sumatra = "Off the west coast of northern Sumatra", Solomon = "Solomon Islands";
        /// <summary>
        /// Answers the first dialog with its negative button, fixes the device location and opens
        /// the tsunami drawer item. The fixed location keeps distances such as "7,035 km" and the
        /// distance sort the same on every run.
        /// </summary>
        static readonly string[] Open = { "button negative", "location -33.87 151.21", "nav nav_tsunami" };

        /// <summary>
        /// Open comes first and the test's own commands follow, so each test starts on the tsunami
        /// list.
        /// </summary>
        static string Play(params string[] more) => new DeviceRun().Play(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(Open, more)));

        /// <summary>
        /// Returns the text from the last activity line to the end, which is the final screen. If
        /// that marker is missing, LastIndexOf gives -1 and Substring throws.
        /// </summary>
        static string Last(string output) => output.Substring(output.LastIndexOf("\nactivity "));

        [Fact]
        public void DrawerListsTheTsunamisOfNinetyDaysWithTheQuakeMarkOnTheLinkedOne()
        {
            var output = Play("screen");
            Assert.Contains("Recent Tsunamis [3]", output);
            Assert.Contains("[0] quakeimage image ic_high_tide | label \"" + Sumatra + "\" | awayIcon image your_location | timediff \"7,035 km\" | agency \"USGS - PTWC\"", output);
            Assert.Contains("relativetime \"2 days ago\"", output);
            Assert.Contains("[1] label \"Kermadec Islands, New Zealand\"", output);
            Assert.DoesNotContain("Bio-Bio", output); // 120 days old
        }

        [Fact]
        public void WithNoTsunamisTheAppSaysSo()
        {
            TestHost.Start();
            var port = TestHost.Port;
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // Takes a free port and releases it at once, so nothing answers there while the run
            // fetches.
            TestHost.Port = ((IPEndPoint)l.LocalEndpoint).Port; // nothing answers there
            l.Stop();
            try
            {
                var output = new DeviceRun().Play("nav nav_tsunami", "screen");
                Assert.Contains("Recent Tsunamis [0]", output);
                Assert.Contains("dialog shown: No tsunamis were found.", output);
            }
            finally { TestHost.Port = port; }
        }

        [Fact]
        public void SortByDistanceThenByDate()
        {
            // The first screen shows the list sorted by distance (choice 1) and the second shows
            // it sorted by date (choice 0).
            var output = Play("menu tsunamiSortBy", "choose 1", "button positive", "screen", "menu tsunamiSortBy", "choose 0", "button positive", "screen");
            // Dropping the final screen makes the last activity section here the distance-sorted
            // one.
            var byDistance = output.Substring(0, output.LastIndexOf("\nactivity "));
            Assert.Contains("[0] label \"" + Solomon, byDistance.Substring(byDistance.LastIndexOf("\nactivity ")));
            Assert.Contains("[0] quakeimage image ic_high_tide | label \"" + Sumatra, Last(output));
        }

        [Fact]
        public void RefreshReloadsTheListFromTheServiceInTheChosenOrder()
        {
            // Picks the distance sort before the refresh, so the reloaded list must keep that
            // order and all three items.
            var output = Play("menu tsunamiSortBy", "choose 1", "button positive", "refresh gridview", "screen");
            Assert.Contains("[0] label \"" + Solomon, Last(output));
            Assert.Contains("Recent Tsunamis [3]", Last(output));
        }

        [Fact]
        public void TappedTsunamiShowsItsInfoImageAndBulletinCutAtDollars()
        {
            // Item 1 is the Kermadec tsunami.
            var output = Last(Play("tap gridview 1", "screen"));
            Assert.Contains("activity TsunamiInfo", output);
            Assert.Contains("tsunami_name_text_view TextView \"Kermadec Islands, New Zealand\"", output);
            Assert.Contains("tsunami_timeago_text_view TextView \"30 days ago\"", output);
            Assert.Contains("tsunami_image_view ImageView bitmap 80x60", output);
            // The bulletin must end right after this phrase and two escaped newlines, so nothing
            // past the cut shows.
            Assert.Contains("HAS NOW PASSED.\\n\\n\"", output);
            Assert.DoesNotContain("openQuake_info_button", output); // not linked to a quake
        }

        [Fact]
        public void BrowserMenuLeavesWithItsLinkAndOpenQuakeShowsItOnTheMap()
        {
            // Opens item 0 (Sumatra), leaves it through the browser menu, comes back, then opens
            // its linked quake.
            var output = Play("tap gridview 0", "menu view_on_web_button", "back", "tap openQuake_info_button", "screen");
            Assert.Contains("intent leaves the app: action=android.intent.action.VIEW, data=https://earthquake.usgs.gov/earthquakes/eventpage/us7000q0ab", output);
            Assert.Contains("map: camera 2.31,95.91", Last(output));
            Assert.Contains("info window of \"" + Sumatra + "\"", Last(output));
        }
    }
}
