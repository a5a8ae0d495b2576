/*
 * Calls the app's helpers and repositories directly in the test process: the quake list under the
 * custom filter settings, tsunami lookups, favourites, the upgrade of an old user store, saving
 * and registering a place, geocoding by name, and the map overlay data loaded from the assets. The
 * constructor starts the test host before each test. Settings written in a test stay in place for
 * its later calls, which is why Quakes writes every filter setting each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrilaVan.Utils;
using com.brilavan.utils;
using SQLite;
using Xunit;

namespace OzQuake.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the host is started before every test.
        /// </summary>
        public CoreTests()
        {
            TestHost.Start();
        }

        /// <summary>Saves the custom filter's settings as the filter screen does, then loads the list under them.</summary>
        static List<QuakeInfo> Quakes(string magnitude, string source = "", string depth = "0", string distance = "0")
        {
            // All four settings are written on every call, so a value from an earlier call in the
            // same test never carries into the next filter.
            Setting.SetSetting("filter_magnitude", magnitude);
            Setting.SetSetting("filter_source_", source);
            Setting.SetSetting("filter_depth", depth);
            Setting.SetSetting("filter_distance", distance);
            // Rebuilds the shared filter from the settings just written so the load that follows
            // uses them.
            CustomFilter.Filter = CustomFilter.GetCustomFilter();
            return QuakesHelper.GetQuakesList();
        }

        /// <summary>
        /// Checks that one quake ID is in the list and another is not.
        /// </summary>
        static void Contains(List<QuakeInfo> quakes, int yes, int no)
        {
            Assert.Contains(quakes, q => q.ID == yes);
            Assert.DoesNotContain(quakes, q => q.ID == no);
        }

        [Fact]
        public void QuakeListAppliesTheFilterFromTheSettings()
        {
            // Magnitude 4 with source, depth and distance at their default values.
            var all = Quakes("4");
            Contains(all, 1003, 1004); // M3.2 left out
            Assert.DoesNotContain(all, q => q.ID == 1016 || q.ID == 1002); // older than 7 days, duplicate
            // The recent-quake count equals the filtered list's length.
            Assert.Equal(all.Count, ServiceRepository.GetRecentQuakesCount());

            Contains(Quakes("5"), 1001, 1003);
            // Sources are one setting separated by semicolons; every quake returned comes from one
            // of the two.
            var two = Quakes("4", "USGS;GA");
            Contains(two, 1003, 1007);
            Assert.All(two, q => Assert.Contains(q.Source, new[] { "USGS", "GA" }));
            // Depth 35 keeps quake 1001 and drops 1005.
            Contains(Quakes("4", "", "35"), 1001, 1005); // 60 km deep left out

            // MyPlaces is stored as XML of the place list; one place in Sydney gives the distance
            // filter its centre.
            Setting.SetSetting("MyPlaces", "<ArrayOfMyPlace><MyPlace><Name>Sydney</Name><Latitude>-33.8688</Latitude><Longitude>151.2093</Longitude></MyPlace></ArrayOfMyPlace>");
            // Distance 1000 keeps only quakes within 1000 km of the place, so 1012 stays and 1001
            // off Japan goes.
            var near = Quakes("4", "", "0", "1000");
            Contains(near, 1012, 1001);
            Assert.All(near, q => Assert.True(QuakeInfo.GetDistanceKm(-33.8688, 151.2093, q.Latitude, q.Longitude) <= 1000));
        }

        [Fact]
        public void TsunamisByDateRangeAndById()
        {
            var list = TsunamiHelper.GetTsunamiList(DateTime.UtcNow.AddDays(-90), DateTime.UtcNow);
            // Quakes in the last 90 days, in the order the helper returns them: 3, 1, 2.
            Assert.Equal(new[] { 3, 1, 2 }, list.Select(t => t.ID));
            var t3 = TsunamiHelper.GetTsunami(3);
            Assert.Equal(1008, t3.QuakeId);
            Assert.Equal("PTWC", t3.WarningCenter);
            Assert.Equal("USGS", t3.Source);
        }

        [Fact]
        public void FavouritesAreSavedFoundAndDeleted()
        {
            Assert.Empty(UserRepository.GetFavoriteQuakes());
            // Converts a service model into the list item the repository stores.
            var quake = QuakesHelper.GetQuakeInfo(new OzQuakeModel.Quake
            {
                ID = 1001, Name = "Off the east coast of Honshu, Japan", Magnitude = 6.2m, DepthKm = 24, Link = "https://example.org/q1001",
                DateAndTimeUTC = DateTime.UtcNow.AddHours(-5), MTFM = "Mww", SourceID = 1, Country = "Japan",
            });
            UserRepository.AddFavoriteQuake(quake);
            // The stored favourite is found both by ID and by link, with its fields kept.
            Assert.Equal("Japan", UserRepository.GetQuakeById(1001).Country);
            Assert.Equal(1001, UserRepository.GetQuakeByLink("https://example.org/q1001").ID);
            Assert.Equal("Mww", UserRepository.GetFavoriteQuakes().Single().MTFM);
            UserRepository.DeleteFavoriteQuake(quake);
            Assert.Null(UserRepository.GetQuakeById(1001));
            var store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "User.db");
            // Lists this process's open file descriptors, a Linux path, to check that no handle on
            // User.db is still open after the calls.
            Assert.DoesNotContain(new DirectoryInfo("/proc/self/fd").GetFileSystemInfos(), fd => fd.LinkTarget == store); // every connection closed
        }

        [Fact]
        public void OldUserStoreIsUpgradedByTheScripts()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "User.db");
            // Puts the old store from the test assets where the app keeps User.db; File.Copy
            // throws if a store is already there.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "User.db"), path);
            Assert.Equal(new Version("1.0.0"), UserRepository.GetDatabaseVersion());
            // The first repository call after the copy is what upgrades the store; the columns are
            // read only after it.
            UserRepository.GetFavoriteQuakes();
            // A separate connection reads the table layout, so the check does not go through the
            // repository.
            using (var c = new SQLiteConnection(path))
            {
                var columns = c.GetTableInfo("Quake").Select(e => e.Name).ToList();
                Assert.Subset(new HashSet<string>(columns), new HashSet<string> { "MTFM", "SourceID", "DuplicateID", "IsDuplicate", "Country", "ShakeMap" });
            }
            var package = AssetsHelper.ApplicationContext.PackageManager.GetPackageInfo(AssetsHelper.ApplicationContext.PackageName, 0);
            // After the upgrade the stored version equals the package's VersionName.
            Assert.Equal(new Version(package.VersionName), UserRepository.GetDatabaseVersion());
        }

        [Fact]
        public void UnnamedPlaceIsSavedNamedAndRegistered()
        {
            // A unique token keeps this registration apart from those of other tests on the same
            // service.
            var token = "token-" + Guid.NewGuid().ToString("N");
            Setting.SetSetting("deviceToken", token);
            // The place is saved with no name; its coordinates are in MyPlaces at once.
            MyPlace.AddMyPlace(new MyPlace(null, -33.80, 151.10));
            Assert.Contains("151.1", Setting.GetSetting("MyPlaces"));
            // The name arrives after the save, so the test polls until it is written into
            // MyPlaces.
            Assert.True(TestHost.WaitFor(() => Setting.GetSetting("MyPlaces").Contains("<Name>Sydney NSW, Australia</Name>")));
            // The service's device record then holds the named place, tagged with the same token.
            Assert.True(TestHost.WaitFor(() => TestHost.GetJson("/api/devices").Any(r => (string)r["Token"] == token
                && r["Places"].Any(p => (string)p["Name"] == "Sydney NSW, Australia" && (string)p["Token"] == token))));
        }

        [Fact]
        public async Task GeocodingFindsPlacesByName()
        {
            // Single fails unless exactly one match comes back.
            var place = (await GeocodingHelper.GetCoordinatesByName("Melbourne")).Single();
            Assert.Equal("Melbourne VIC, Australia", place.Name);
            // Latitude is compared to two decimal places.
            Assert.Equal(-37.81, place.Latitude, 2);
        }

        [Fact]
        public void PlateBoundariesAndMoreDataLoadFromTheAssets()
        {
            // Seven layers load from the assets; the subduction one has two lines, the first
            // starting at X -6.0.
            var layers = BoundariesRepository.GetPolyLinesFromDatabase();
            Assert.Equal(7, layers.Count);
            var subduction = layers.Single(l => l.Name == "Subduction zone");
            Assert.Equal(2, subduction.Lines.Count);
            Assert.Equal(-6.0, subduction.Lines[0].Points[0].X);

            // Fills the static station and nuclear lists checked below.
            MoreDataRepository.LoadMoreDataFromDatabase();
            Assert.Contains(MoreDataRepository.Stations, s => s.Name.StartsWith("CNB") && s.Elevation == 650);
            Assert.Equal(6, MoreDataRepository.Nuclear.Count);
        }
    }
}
