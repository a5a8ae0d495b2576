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
    ///This repository holds extra data, for example the seismic stations and nuclear sites, which are static.
    ///Therefore this repository only contains read operations. No need to save changes.
    ///</summary>
    public class MoreDataRepository
    {
        const string DatabaseName = "MoreData.db";

        public MoreDataRepository()
        {
        }

        private static string GetDatabasePath()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return folder + "/" + DatabaseName;
        }
        /// <summary>
        /// Copies the bundled asset only when no file exists, so a file that is already present is
        /// never refreshed. A failed copy is swallowed and its partial file deleted, so the next
        /// call copies again.
        /// </summary>
        public static void EnsureDatabase()
        {
            // The asset stream is opened even when the file already exists; it is closed at the end.
            using var src = AssetsHelper.Assets.Open(DatabaseName);
            string datasource = GetDatabasePath();
            Debug.WriteLine("Database Path: " + datasource);
            if (File.Exists(datasource))
            {
                // database already exists
                Debug.WriteLine("Database already exists");
            }
            else
            {
                if (!File.Exists(datasource))
                {
                    Debug.WriteLine("Copy database");

                    FileStream dest = null;
                    try
                    {
                        dest = File.Create(datasource);
                        src.CopyTo(dest);
                        dest.Close();
                    }
                    catch
                    {
                        dest?.Close();
                        File.Delete(datasource);
                    }
                }
                src.Close();
            }
        }

        static List<Nuclear> nuclear = new List<Nuclear>();
        public static List<Nuclear> Nuclear { get { return nuclear; } private set { nuclear = value; } }

        static List<Station> stations = new List<Station>();
        public static List<Station> Stations { get { return stations; } private set { stations = value; } }

        /// <summary>
        /// The lists are loaded once per process. If either list is non-empty the call returns, so
        /// a failed load that leaves both empty is retried on the next call.
        /// </summary>
        public static void LoadMoreDataFromDatabase()
        {
            Console.WriteLine("LoadMoreDataFromDatabase");
            // If already loaded then return
            if (nuclear.Count > 0 || stations.Count > 0)
                return;
            EnsureDatabase();

            var start = DateTime.Now;
            try
            {
                // Open it read only otherwise it will fail
                using var c = new SQLiteConnection(GetDatabasePath(), SQLiteOpenFlags.ReadOnly, true);
                stations = c.Query<Station>("select * from Station").ToList();
                nuclear = c.Query<Nuclear>("select * from Nuclear").ToList();

                Console.WriteLine("LoadMoreDataFromDatabase completed: " + DateTime.Now.Subtract(start).ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("LoadMoreDataFromDatabase failed: " + ex.Message);
            }
        }
    }
}
