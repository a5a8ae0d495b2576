/*
 * Plain record for one tsunami event: position, magnitude, depth, UTC time, links, source,
 * country, warning centre and an optional quake id.
 */
using System;

namespace OzQuakeModel
{
    /// <summary>
    /// Unlike Quake's, these properties are not virtual, so subclasses cannot override them.
    /// </summary>
    public class Tsunami
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public decimal Magnitude { get; set; }

        public decimal DepthKm { get; set; }

        public DateTime DateAndTimeUTC { get; set; }

        public string Link { get; set; }

        public string BulletinLink { get; set; }

        public string Description { get; set; }

        public int? SourceID { get; set; }

        public string Country { get; set; }

        public string WarningCenter { get; set; }

        public int? QuakeId { get; set; }
    }
}
