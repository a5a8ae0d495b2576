/*
 * Holds one tsunami record linked to an optional quake and warning centre. Its Source reads
 * "Unknown" when SourceID is null or 0, and it carries image bytes.
 */
using System;

namespace OzQuake
{
    public class Tsunami
    {
        private static UnitEnum _currentUnits;

        public int ID { get; set; }

        public DateTime TimeUtc { get; set; }

        public double Magnitude { get; set; }
        public double Depth { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string Link { get; set; }
        public int? SourceID { get; set; }
        public string Country { get; set; }

        public string BulletinLink { get; set; }

        public string WarningCenter { get; set; }

        public int? QuakeId { get; set; }

        public string Source
        {
            get { return SourceID != null && SourceID != 0 ? ((OzQuakeModel.SourceEnum)SourceID).ToString() : "Unknown"; }
            private set { }
        }

        /// <summary>
        /// Uses QuakeInfo's static position and QuakeInfo.CurrentUnits, not this class's
        /// CurrentUnits. The result is 0 when that position is 0,0.
        /// </summary>
        private int GetDistance()
        {
            if (QuakeInfo.CurrentLongitude == 0 && QuakeInfo.CurrentLatitude == 0)
            {
                return 0;
            }

            int distance = QuakeInfo.GetDistanceHaversineKm(QuakeInfo.CurrentLatitude, QuakeInfo.CurrentLongitude, Latitude, Longitude);
            if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
            {
                distance = QuakeInfo.ConvertKilometersToMiles(distance);
            }
            return distance;
        }
        /// <summary>
        /// Recomputed on every read, so it follows any change to QuakeInfo's current position or
        /// units.
        /// </summary>
        public int Distance => GetDistance();

        public byte[] Image { get; set; }

        public static UnitEnum CurrentUnits
        {
            get { return _currentUnits; }
            set { _currentUnits = value; }
        }
    }
}
