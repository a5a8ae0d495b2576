/*
 * Row type for a SQLite table of nuclear sites, keyed by Id, with position, unit count, capacity,
 * link, and integer type and status codes.
 */
using System;
using SQLite;

namespace OzQuake
{
    [Serializable]
    public class Nuclear
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Units { get; set; }

        public int Capacity { get; set; }

        public string URL { get; set; }

        public int Type { get; set; }

        public int Status { get; set; }
    }
}
