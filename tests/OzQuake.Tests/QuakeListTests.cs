/*
 * Checks the recent quakes list through scripted device runs: row contents, the search box,
 * refresh, sorting, miles, and opening a row on the map. Screens are told apart by splitting the
 * output on text each dump prints, and list sizes are read from the count in the toolbar title.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace OzQuake.Tests
{
    public class QuakeListTests
    {
        /// <summary>
        /// Collects the count from every toolbar title, in order, one per screen dump.
        /// </summary>
        static string[] Titles(string output) => Regex.Matches(output, "Toolbar \"Recent Earthquakes \\[(\\d+)\\]").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void RowsShowMagnitudeColourNameDepthSourceTimeViewsMtfmAndTsunami()
        {
            var output = new DeviceRun().Play("screen");
            // Row 0: magnitude colour, name, depth, source, time, views shown as 1K+, and MTFM;
            // the time accepts either the hours-ago or the yesterday wording.
            Assert.Matches("\\[0\\] labelLand bg #F9835A \\| magnitudeLand \"6.2\" \\| txtQuakeName \"Off the east coast of Honshu, Japan\" \\| txtVolcanoDetails \"\" \\| txtDepth \"24 km\" \\| "
                + "txtSource \"USGS\" \\| txtTime \"\\d\\d:\\d\\d \\((5 hours ago|yesterday)\\)\" \\| txtViews \"1K\\+\" \\| txtDamage \"Mww\"\n", output);
            Assert.Matches("bg #CF4433 \\| magnitudeLand \"7.4\" .* txtViews \"\\d+\" \\| txtDamage \"Mww\" \\| imgTsunami image wavemark", output);
            // An older quake shows day and month instead of a relative time, and an empty MTFM.
            Assert.Matches("\"Southern Alaska\" .* txtTime \"\\d\\d [A-Z][a-z]{2}, \\d\\d:\\d\\d\" \\| txtViews \"\\d+\" \\| txtDamage \"\"\n", output);
            Assert.Contains("txtQuakeName \"Southern Alaska\" | txtVolcanoDetails \"\" | txtDepth \"95 km\" | txtSource \"AEC\"", output);
        }

        [Fact]
        public void SearchBoxKeepsNameOrSourceOrExactCountryOrMtfmFromTwoLettersAndEmptyingRestores()
        {
            // A single letter does not filter, and emptying the box brings back the full list.
            var output = new DeviceRun().Play("type txtFilter G", "screen", "type txtFilter", "screen", "type txtFilter ga", "screen",
                "type txtFilter Australia", "screen", "type txtFilter mww", "screen", "type txtFilter", "screen");
            // 13 rows in all; ga gives 3 by source, Australia 3, mww 2, and emptying 13 again.
            Assert.Equal(new[] { "13", "13", "3", "3", "2", "13" }, Titles(output));
            // Part 4 after splitting on the box's dump is the screen after typing Australia.
            var australia = output.Split("txtFilter EditText")[4];
            Assert.Contains("\"Bass Strait, Victoria\"", australia); // by its country only
        }

        [Fact]
        public void RefreshEmptiesTheBoxAndReloadsTheWholeListWithDistances()
        {
            // The location is set after filtering so that the refresh computes distances.
            var output = new DeviceRun().Play("type txtFilter GA", "location -37.8 144.9", "screen", "refresh gridView", "screen");
            // Part 1 is the filtered screen, part 2 the screen after the refresh.
            var screens = output.Split("txtFilter EditText");
            Assert.Contains("gridView GridView 3 rows", screens[1]);
            Assert.Contains("\"\" hint", screens[2]);
            Assert.Contains("gridView GridView 13 rows", screens[2]);
            // The distance from the set location, 186 km, shows in the row.
            Assert.Contains("\"Bass Strait, Victoria\" | imgLocation image your_location | txtVolcanoDetails \"186 km\"", screens[2]);
        }

        [Fact]
        public void SortByMagnitudeIsKeptAndShownCheckedAfterRestart()
        {
            // The sort dialog is dumped before and after the restart; choice 1 is Magnitude.
            var output = new DeviceRun().Play("menu menu_sort", "screen", "choose 1", "button positive", "screen", "restart", "screen", "menu menu_sort", "screen");
            var screens = output.Split("[device] restart");
            // The top three rows by falling magnitude: 7.4, 6.2, 6.0.
            const string byMagnitude = "\\[0\\] [^\n]*\"7.4\"[^\n]*\n *\\[1\\] [^\n]*\"6.2\"[^\n]*\n *\\[2\\] [^\n]*\"6.0\"";
            // Date is the default sort.
            Assert.Contains("[0] (o) Date\n  [1] ( ) Magnitude\n  [2] ( ) Distance\n  [3] ( ) Depth\n  [4] ( ) Most reads", screens[0]);
            Assert.Matches(byMagnitude, screens[0]);
            Assert.Matches(byMagnitude, screens[1]);
            Assert.Contains("[0] ( ) Date\n  [1] (o) Magnitude", screens[1]);
        }

        [Fact]
        public void MilesShowInTheInfoWindowAndTheFilterAndAlertChoices()
        {
            // Sets miles and a location near Melbourne, then dumps the info window, the depth
            // filter choices and the alert place.
            var output = new DeviceRun().Play("nav nav_map", "menu action_settings", "pref unit_type", "choose 1", "back", "location -37.8 144.9",
                "marker Bass Strait, Victoria", "screen", "menu action_settings", "pref custom_filter", "pref filter_depth", "screen",
                "back", "back", "back", "nav nav_alerts", "tap GridViewCategory 0", "screen");
            // Whole miles after rounding: 186 km is 115.6, shown 116; 8 km is 4.97, shown 5.
            Assert.Contains("textDepth: \"116 mi\"\n    textDistance: \"5 mi\"", output); // 186 km away, 8 km deep
            // 35 km is 21.7 miles, shown 22.
            Assert.Contains("[1] ( ) 22 miles deep or shallower", output); // 35 km
            // 100 km is 62.1 miles, shown 62.
            Assert.Contains("placeDistanceTextView TextView \"62 miles near\"", output); // 100 km
        }

        [Fact]
        public void TappedRowOpensTheMapCentredOnItWithItsInfoWindow()
        {
            // Tapping row 2 opens the map centred on it at zoom 6 with its info window open.
            var output = new DeviceRun().Play("tap gridView 2", "screen");
            Assert.Contains("map: camera -39.12,146.21 zoom 6", output);
            Assert.Matches("info window of \"Bass Strait, Victoria\":(\n .*)*\n    textSource: \"GA\"\n    textDepth: \"\"\n    textDistance: \"8 km\"", output);
        }
    }
}
