/*
 * Row type for the local quake table: sqlite-net maps each public property to a column, and the
 * PrimaryKey on ID makes finds, inserts and deletes by that value unique.
 */
using System;
using SQLite;

namespace OzQuake
{
    class Quake
    {
        public string Link { get; set; }
        public DateTime TimeUtc { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Magnitude { get; set; }
        public int DepthKm { get; set; }
        [PrimaryKey]
        public int ID { get; set; }
        public string MTFM { get; set; }
        public int SourceID { get; set; }
        public int? DuplicateID { get; set; }
        public bool IsDuplicate { get; set; }
        public string Country { get; set; }
        public string ShakeMap { get; set; }

    }
}
