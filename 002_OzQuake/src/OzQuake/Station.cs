/*
 * Row type for a SQLite table of seismic stations, keyed by Id, with position, elevation and a
 * link.
 */
using System;
using Android.Database.Sqlite;
using SQLite;


namespace OzQuake
{
    [Serializable]
    public class Station
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Elevation { get; set; }
        public string URL { get; set; }

        public Station()
        {
        }
    }
}
