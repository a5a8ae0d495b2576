/*
 * Keeps the user's favorite quakes in a local SQLite file and maps rows to and from QuakeInfo.
 * Every public operation first calls EnsureDatabase. That call sets the shared file path, runs any
 * pending SQL upgrade scripts from the app assets, and does a one-time rewrite of date values out
 * of ticks storage. Connections are opened per call, and GetConnection depends on EnsureDatabase
 * having set the path first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using SQLite;
using Android.Content.PM;
using com.brilavan.utils;

namespace OzQuake
{
    ///<summary>
    ///This repository is used to hold information about the User, for example histories or favorites.
    ///</summary>
    public class UserRepository
    {
        const string DatabaseName = "User.db";
        /// <summary>
        /// Null until EnsureDatabase runs; GetConnection opens whatever this holds.
        /// </summary>
        private static string databaseFileName;
        const bool UseTicksToStoreDateTime = false;

        public UserRepository()
        {
        }

        public static void EnsureDatabase()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            databaseFileName = folder + "/" + DatabaseName;
            Debug.WriteLine("Database Path: " + databaseFileName);
            // Upgrades run only for a file that already exists. The copy branch neither upgrades
            // nor records a version, so the version check happens on the next call.
            if (File.Exists(databaseFileName))
            {
                // database already exists
                UpgradeDatabaseIfRequired();
            }
            else
            {
                Debug.WriteLine("Copy user database");
                FileAccessHelper.GetLocalFilePath(DatabaseName);
            }
            // Runs after either branch; the setting flag makes it do its work only once.
            ConvertTicksToDateTime();
        }

        const string ConvertedTicksToDateTimeSettingName = "ConvertedTicksToDateTime";

        static bool ConvertedTicks
        {
            get
            {
                return Setting.GetBooleanSetting(ConvertedTicksToDateTimeSettingName);
            }
            set
            {
                Setting.SetBooleanSetting(ConvertedTicksToDateTimeSettingName, value);
            }
        }

        /// <summary>
        /// Reads every row using ticks storage and deletes the rows whose time then falls within
        /// the last ten years. It then reinserts those rows through a connection without ticks, so
        /// their times are stored in the non-ticks form.
        /// </summary>
        static void ConvertTicksToDateTime()
        {
            Debug.WriteLine("ConvertTicksToDateTime");
            if (ConvertedTicks)
            {
                Debug.WriteLine("Already converted or converting - exiting");
            }
            else
            {
                Debug.WriteLine("Converting ticks");
                var c = GetConnection(true);
                string sql = "SELECT * FROM Quake ORDER BY TimeUtc DESC;";
                var list = c.Query<Quake>(sql);
                Debug.WriteLine(string.Format("Found {0} record(s)", list.Count));
                // We deleted all the ticks on an earlier version of this code which was sad, but this should minimise the possiblity of it happening again
                var filteredList = list.Where(e => e.TimeUtc > DateTime.Today.AddYears(-10));
                // filteredList is a deferred query over the list already loaded, so counting it
                // and enumerating it again re-run the filter over the same rows.
                Debug.WriteLine(string.Format("Found {0} record(s) with ticks", filteredList.Count()));

                if (filteredList.Any())
                {
                    // Delete the conflicting ids
                    foreach (var item in filteredList)
                    {
                        var result = c.Delete(item) == 1;
                        Debug.WriteLine(string.Format("Deleted: {0} - {1}", item.ID, result));
                    }

                    c.Close();

                    // Insert the filtered items
                    c = GetConnection(false);
                    // The second argument runs the whole insert in one transaction, and rows keep
                    // their own ID values as primary keys.
                    var inserted = c.InsertAll(filteredList, true);
                    Debug.WriteLine(string.Format("Inserted: {0}", inserted));
                    c.Close();

                }
                c.Close();
                // The flag is set only after the work finishes. An exception before this point
                // leaves it false, and the conversion runs again on the next EnsureDatabase.
                ConvertedTicks = true;
                Debug.WriteLine("Converted ticks");

            }
        }

        const string UserDatabaseVersionSettingName = "User Database Version";

        /// <summary>
        /// An empty setting counts as 1.0.0, so every upgrade script applies. A stored value must
        /// parse as a System.Version, or the constructor throws.
        /// </summary>
        public static Version GetDatabaseVersion()
        {
            var version = Setting.GetSetting(UserDatabaseVersionSettingName);
            if (!string.IsNullOrEmpty(version))
            {
                return new Version(version);
            }
            else
            {
                return new Version("1.0.0");
            }
        }

        static void UpgradeDatabaseIfRequired()
        {
            var dbVersion = GetDatabaseVersion();
            // The checks are independent and in ascending order. A database at 2.1.0 runs only the
            // 3.0.0 and 3.3.0 scripts, and one at 3.3.0 runs none.
            if (dbVersion < new Version("2.1.0"))
                UpgradeTo("2.1.0");
            if (dbVersion < new Version("3.0.0"))
                UpgradeTo("3.0.0");
            if (dbVersion < new Version("3.3.0"))
                UpgradeTo("3.3.0");

            // The app's version name is recorded after every check, so later checks compare
            // against it.
            var package = AssetsHelper.ApplicationContext.PackageManager.GetPackageInfo(AssetsHelper.ApplicationContext.PackageName, 0);
            var version = package.VersionName;

            // Change the current database version
            Setting.SetSetting(UserDatabaseVersionSettingName, version);
        }

        /// <summary>
        /// Loads the asset named after the version, for example 3.3.0.sql, and runs it statement by
        /// statement. Blank lines are dropped and lines starting with -- are skipped. Other lines
        /// are joined with newlines until one ends with a semicolon, and that text is run; any text
        /// after the last semicolon is never run.
        /// </summary>
        static void UpgradeTo(string version)
        {
            Debug.WriteLine("Upgrading database to version " + version);

            string[] lines = null;
            var name = version + ".sql";
            using (var stream = AssetsHelper.Assets.Open(name))
            using (var reader = new StreamReader(stream))
            {
                var s = reader.ReadToEnd();
                lines = s.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            if (lines == null)
                return;

            var statement = string.Empty;
            foreach (var line in lines)
            {
                if (line.StartsWith("--"))
                    continue;

                // For example, the lines "CREATE TABLE T (" and "Id INTEGER);" become one
                // statement with a newline between them.
                statement += line;

                if (line.EndsWith(";"))
                {
                    RunNonQuery(statement);
                    statement = string.Empty;
                }
                else
                {
                    statement += "\n";
                }
            }
        }

        /// <summary>
        /// useTicks is sqlite-net's storeDateTimeAsTicks flag. Only the conversion's first read
        /// passes true; every other caller uses the default false.
        /// </summary>
        private static SQLiteConnection GetConnection(bool useTicks = false)
        {
            return new SQLiteConnection(databaseFileName, useTicks);
        }

        /// <summary>
        /// Run non query, e.g. update, insert, create
        /// </summary>
        /// <param name="sql"></param>
        private static void RunNonQuery(string sql)
        {
            // Each statement gets its own connection, and a failing statement is only logged, so
            // the remaining lines of an upgrade script still run.
            if (string.IsNullOrEmpty(sql))
                return;

            var c = GetConnection();
            Debug.WriteLine("SQL: " + sql);
            var command = c.CreateCommand(sql);
            try
            {
                var number = command.ExecuteNonQuery();
                Debug.WriteLine(string.Format("Updated {0} record(s)", number));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Failed to run sql: " + sql + "\nwith error message: " + ex.Message);
            }
            c.Close();
            command = null;
            c = null;
        }

        public static List<QuakeInfo> GetFavoriteQuakes()
        {
            Debug.WriteLine("GetFavoriteQuakes");
            EnsureDatabase();
            using var c = GetConnection();
            // Rows come newest first, read without ticks, which matches the form the conversion
            // writes.
            string sql = "SELECT * FROM Quake ORDER BY TimeUtc DESC;";
            var quakes = c.Query<Quake>(sql);
            Debug.WriteLine(string.Format("Found {0} record(s)", quakes.Count));
            var list = new List<QuakeInfo>();
            if (quakes != null)
            {
                foreach (var quake in quakes)
                    list.Add(GetQuakeInfo(quake));
            }
            return list;
        }

        /// <summary>
        /// View and felt-it counts are set to -1 because the local table has no such columns. A
        /// null row gives null.
        /// </summary>
        private static QuakeInfo GetQuakeInfo(Quake item)
        {
            if (item == null)
                return null;

            return new QuakeInfo
            {
                ID = item.ID,
                DepthKm = item.DepthKm,
                Latitude = item.Latitude,
                Link = item.Link,
                Longitude = item.Longitude,
                Magnitude = item.Magnitude,
                Name = item.Name,
                TimeUtc = item.TimeUtc,
                FeltItCount = -1,
                Views = -1,
                MTFM = item.MTFM,
                SourceID = item.SourceID,
                DuplicateID = item.DuplicateID,
                IsDuplicate = !item.IsDuplicate,
                Country = item.Country,
                ShakeMap = item.ShakeMap,
            };
        }

        /// <summary>
        /// A null Link is stored as an empty string, and a missing SourceID is stored as 0.
        /// </summary>
        private static Quake GetQuake(QuakeInfo item)
        {
            if (item == null)
                return null;

            return new Quake
            {
                ID = item.ID,
                DepthKm = item.DepthKm,
                Latitude = item.Latitude,
                Link = item.Link ?? string.Empty,
                Longitude = item.Longitude,
                Magnitude = item.Magnitude,
                Name = item.Name,
                TimeUtc = item.TimeUtc,
                MTFM = item.MTFM,
                SourceID = item.SourceID.GetValueOrDefault(),
                DuplicateID = item.DuplicateID,
                IsDuplicate = !item.IsDuplicate,
                Country = item.Country,
                ShakeMap = item.ShakeMap,
            };
        }

        public static QuakeInfo GetQuakeByLink(string link)
        {
            Debug.WriteLine("GetQuakeByLink: " + link);
            EnsureDatabase();
            using var c = GetConnection();
            // Find returns the first row whose Link equals the argument, or null, and GetQuakeInfo
            // passes that null through.
            var quake = c.Find<Quake>(e => e.Link == link);
            if (quake != null)
                Debug.WriteLine(string.Format("Found record: {0}", quake.Name));
            else
                Debug.WriteLine(string.Format("Found no records with link: {0}", link));
            return GetQuakeInfo(quake);
        }

        public static QuakeInfo GetQuakeById(int id)
        {
            Debug.WriteLine("GetQuakeById: " + id);
            EnsureDatabase();
            using var c = GetConnection();
            // Looks up by the ID primary key; no match gives null.
            var quake = c.Find<Quake>(id);
            if (quake != null)
                Debug.WriteLine(string.Format("Found record: {0}", quake.Name));
            else
                Debug.WriteLine(string.Format("Found no records with id: {0}", id));
            return GetQuakeInfo(quake);
        }

        public static void AddFavoriteQuake(QuakeInfo quake)
        {
            Debug.WriteLine("AddFavoriteQuake");
            EnsureDatabase();
            using var c = GetConnection();
            // Inserting an ID that is already stored fails on the primary key, and the exception
            // reaches the caller.
            var number = c.Insert(GetQuake(quake), typeof(Quake));
            Debug.WriteLine(string.Format("Inserted {0} record(s)", number));
        }

        public static void DeleteFavoriteQuake(QuakeInfo quake)
        {
            Debug.WriteLine("DeleteFavoriteQuake");
            EnsureDatabase();
            using var c = GetConnection();
            // Delete matches on the primary key alone, so only the argument's ID matters, and a
            // missing row deletes 0 records.
            var number = c.Delete(GetQuake(quake));
            Debug.WriteLine(string.Format("Deleted {0} record(s)", number));
        }
    }
}
