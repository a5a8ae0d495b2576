/*
 * Serves tectonic plate boundary lines from a bundled SQLite file, plus a fixed map from boundary
 * type names to reference pages. The file is copied once into the app's personal folder.
 * GetPolyLinesFromDatabase calls EnsureDatabase before querying, builds each layer's lines from
 * their points and keeps the result in a static cache shared by all callers. Nothing is written
 * back, so the copied file and the cache stay as first loaded for the life of the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using OzQuakeModel;
using com.brilavan.utils;

namespace OzQuake
{
    ///<summary>
    ///This repository holds the plate boundary data, which is static.
    ///Therefore this repository only contains read operations. No need to save changes.
    ///</summary>
    public class BoundariesRepository
    {
        const string DatabaseName = "BoundariesCoords.db";
        /// <summary>
        /// Null means no load has succeeded yet; once assigned it is shared by every caller and
        /// never cleared.
        /// </summary>
        static List<MyLayer> myLayers = null;
        public static Dictionary<string, string> BoundaryURL;
        static BoundariesRepository()
        {
            // Keys are boundary type names and must match exactly, including case, because the
            // dictionary uses the default string comparer.
            BoundaryURL = new Dictionary<string, string>()
            {
                {"Oceanic spreading ridge","https://en.wikipedia.org/wiki/Mid-ocean_ridge"},
                {"Oceanic transform fault","https://en.wikipedia.org/wiki/Transform_fault"},
                {"Oceanic convergent","https://www.ck12.org/earth-science/Ocean-Ocean-Convergent-Plate-Boundaries/lesson/Ocean-Ocean-Convergent-Plate-Boundaries-HS-ES/"},
                {"Continental transform fault","https://en.wikipedia.org/wiki/Transform_fault"},
                {"Continental convergent","https://www.ck12.org/earth-science/Continent-Continent-Convergent-Plate-Boundaries/lesson/Continent-Continent-Convergent-Plate-Boundaries-HS-ES/"},
                {"Continental rift","https://en.wikipedia.org/wiki/Divergent_boundary"},
                {"Subduction zone","https://en.wikipedia.org/wiki/Subduction"},
            };
        }

        public BoundariesRepository()
        {
        }

        private static string GetDatabasePath()
        {
            string datasource = string.Empty;
            // The path is joined with a forward slash rather than Path.Combine, giving
            // folder/BoundariesCoords.db.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            datasource = folder + "/" + DatabaseName;
            Debug.WriteLine("Database Path: " + datasource);
            return datasource;
        }
        /// <summary>
        /// Copies the bundled asset once and never overwrites an existing file. Copy errors
        /// propagate to the caller, and a partial file is deleted first.
        /// </summary>
        public static void EnsureDatabase()
        {
            string datasource = GetDatabasePath();

            //Check if file exists
            if (File.Exists(datasource))
            {
                // database already exists
                Debug.WriteLine("Database already exists");
            }
            else
            {
                using Stream src = AssetsHelper.Assets.Open(DatabaseName);
                if (!File.Exists(datasource))
                {
                    Debug.WriteLine("Copy database");
                    // The destination is not in a using block, so it is closed explicitly on both
                    // the failure and the success path, before the file is deleted or kept.
                    FileStream dest = File.Create(datasource);

                    try
                    {
                        src.CopyTo(dest);
                    }
                    catch
                    {
                        dest.Close();
                        // Deleting the partial file stops the File.Exists check from treating a
                        // truncated copy as a complete database on a later call.
                        File.Delete(datasource);
                        throw;
                    }
                    dest.Close();
                }
                src.Close();
            }
        }

        private static SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(DatabaseName, SQLiteOpenFlags.ReadOnly, true);
        }

        /// <summary>
        /// Returns the first boundary with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static MyBoundary GetBoundaryById(int id)
        {
            Console.WriteLine("GetBoundaryById: " + id);
            using SQLiteConnection c = GetConnection();
            // FirstOrDefault yields null when no row has the id.
            return c.Query<MyBoundary>("select * from MyBoundary where Id = ?", new object[] { id }).FirstOrDefault();
        }

        public static List<MyLayer> GetPolyLinesFromDatabase()
        {
            Console.WriteLine("GetPolyLinesFromDatabase");
            // The cache is set only once every layer has its lines, so a failure partway through
            // caches nothing.
            if (myLayers != null)
            {
                return myLayers;
            }
            else
            {
                // EnsureDatabase sits outside the try, so asset or copy failures reach the caller,
                // while query failures below are caught.
                EnsureDatabase();
                var start = DateTime.Now;
                string datasource = GetDatabasePath();
                try
                {
                    // The second argument turns on sqlite-net's storeDateTimeAsTicks, and the
                    // connection is opened without a read-only flag.
                    using var c = new SQLiteConnection(datasource, true);
                    var layers = c.Query<MyLayer>("select * from MyLayer");
                    foreach (var layer in layers)
                    {
                        // There is one query per layer and one per line, so the number of round
                        // trips grows with the number of lines.
                        var lines = c.Query<MyLine>("select * from MyLine where LayerId = ?", layer.Id);
                        foreach (var item in lines)
                        {
                            // Each stored line row is used only for its Id. Points are copied into
                            // a fresh MyLine in the order SQLite returns them, since the query has
                            // no ORDER BY.
                            var line = new MyLine();
                            var points = c.Query<MyPoint>("select * from MyPoint where LineId = ?", item.Id);
                            foreach (var p in points)
                                line.Add(p.X, p.Y);
                            layer.Add(line);
                        }
                    }
                    Console.WriteLine("GetPolyLinesFromDatabase completed: " + DateTime.Now.Subtract(start).ToString());
                    myLayers = layers;
                    return myLayers;
                }
                catch (Exception)
                {
                    // A failed load returns an empty list without setting the cache, so the next
                    // call tries the whole load again.
                    return new List<MyLayer>();
                }
            }
        }
    }
}
