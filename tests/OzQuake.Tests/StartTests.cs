/*
 * Drives a DeviceRun with scripted commands and checks its text output: the launcher's
 * recent-quake list, which leaves out weak and old quakes, the map markers, and that an untrusted
 * service certificate leaves the list empty.
 */
using Xunit;

namespace OzQuake.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherOpensHomeViewWithTheRecentQuakesThenTheMapHasTheirMarkers()
        {
            var output = new DeviceRun().Play("screen", "nav nav_map", "screen");
            // Keeps only the text before the map layout, so the list checks can't match marker
            // text; if the layout never appears, IndexOf gives -1 and Substring throws.
            var list = output.Substring(0, output.IndexOf("map_relative_layout"));
            Assert.Contains("activity started: LauncherActivity", output);
            Assert.Contains("Recent Earthquakes [13]", list);
            Assert.Contains("txtQuakeName \"Bass Strait, Victoria\"", list);
            Assert.DoesNotContain("Near Picton, NSW", list); // magnitude 3.2
            Assert.DoesNotContain("Tonga", list); // 8 days old
            Assert.Contains("marker \"Offshore Valparaiso, Chile\" snippet \"1015\"", output);
        }

        /// <summary>A certificate the device does not trust (an interception): the list is not fetched again over http.</summary>
        [Fact]
        public void UntrustedServiceCertificateFetchesNothing()
        {
            var output = new DeviceRun { TrustedCertificates = "/nonexistent" }.Play("screen");
            Assert.Contains("Recent Earthquakes [0]", output);
            Assert.Contains("message \"No earthquakes were found for the current filter.\"", output);
        }
    }
}
