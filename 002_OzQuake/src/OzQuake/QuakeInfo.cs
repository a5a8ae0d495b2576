/*
 * Models one earthquake. The constructor parses feed title, description and coordinate strings
 * with regular expressions to set magnitude, place name, UTC time, depth and position. Depth and
 * Distance are reported in the unit chosen by the static CurrentUnits. Distance is measured by
 * haversine from the static current position. Source comes from SourceID, or else from the host in
 * Link. The static conversion and distance helpers are also used by Tsunami.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace OzQuake
{
    public class QuakeInfo
    {
        private int _depthKm;

        /// <summary>
        /// Shared by all instances. Latitude and longitude both equal to 0 are treated as unknown,
        /// and distance then reads as 0.
        /// </summary>
        public static double CurrentLatitude;
        public static double CurrentLongitude;

        private const string UnitsKeyName = "Units";
        private static UnitEnum _currentUnits;

        public QuakeInfo()
        {
        }

 
        public override string ToString()
        {
             return
                   $"[QuakeInfo: ID={ID}, TimeUtc={TimeUtc}, Name={Name}, Link={Link}, Latitude={Latitude}, Longitude={Longitude}, Magnitude={Magnitude}, Depth={Depth}, MTFM={MTFM}, Source={Source}]";
        }

 
        /// <summary>
        /// Each argument is trimmed first, so a null argument throws NullReferenceException. Title
        /// is parsed first, then description, then coordinates.
        /// </summary>
        public QuakeInfo(string title, string link, string description, string coordinates)
        {
            Link = link;
            ParseTitle(title.Trim());
            ParseDescription(description.Trim());
            ParseCoordinates(coordinates.Trim());
        }

        public void ParseCoordinates(string coordinates)
        {
            // Expects two space-separated numbers after the last <br>. Example: "…<br>-33.87
            // 151.21" gives Latitude -33.87 and Longitude 151.21.
            const string pattern = @"<br>([\d\.\-]+) ([\d\.\-]+)$";

            Match m = Regex.Match(coordinates, pattern);
            if (m == null)
                return;
            // When the pattern doesn't match, the groups report Success false, and the coordinates
            // keep their current values.
            Group g = m.Groups[1]; //Gets the first group.

            if (g.Success) // If found
                Latitude = double.Parse(g.Value);

            g = m.Groups[2]; //Gets the second group.

            if (g.Success) // If found
                Longitude = double.Parse(g.Value);
        }

        private void ParseDescription(string description)
        {
            // Captures word characters, digits, spaces, colons and slashes after "UTC: ". The
            // format info below then supplies day-month-name-year and time patterns for
            // DateTime.Parse.
            const string utcPattern = @"UTC: ([\w\d\s\:\/]+)";

            //Depth </strong>: 7.2 <br>
            var pattern = @"Depth </strong>: ([\d\.]+) <br>";

            Match m = Regex.Match(description, utcPattern);
            if (m == null)
                return;

            Group g = m.Groups[1]; //Gets the first group.

            if (g.Success) // If found
            {
                var dtfi = new DateTimeFormatInfo();
                dtfi.ShortDatePattern = "dd MMMM yyyy";
                dtfi.ShortTimePattern = "hh:mm:ss";
                TimeUtc = DateTime.Parse(g.Value, dtfi);
            }
            m = Regex.Match(description, pattern);
            if (m == null)
                return;

            g = m.Groups[1]; //Gets the first group.

            if (g.Success) // If found
                Depth = (int)double.Parse(g.Value);
        }

        private void ParseTitle(string name)
        {
            // Example: "Magnitude 4.5, Near Somewhere." gives Magnitude 4.5 and Name "Near
            // Somewhere". The trailing period must be present, and only the final one is stripped.
            const string pattern = @"^Magnitude\s([\d\.]+),\s(.+)\.$";

            Match m = Regex.Match(name, pattern);
            if (m == null)
                return;

            Group g = m.Groups[1]; //Gets the first group.
            if (g.Success) // If found
            {
                Magnitude = double.Parse(g.Value);
            }
            else
                Console.WriteLine("{0}: No valid magnitude", name);

            g = m.Groups[2]; //Gets the second group.
            if (g.Success) // If found
                Name = g.Value.Trim();
        }

        public int ID { get; set; }

        public DateTime TimeUtc { get; set; }


        public string Name { get; set; }

        public string Link { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public double Magnitude { get; set; }


        public int Views { get; set; }

        public int FeltItCount { get; set; }

        /// <summary>
        /// Reads are converted to miles when CurrentUnits is Miles, but writes store the value as
        /// kilometres. Example: set 10, then with Miles set it reads 6 (10 × 0.621371192 = 6.21,
        /// rounded).
        /// </summary>
        public int Depth
        {
            get
            {
                return GetDepth();
            }
            set
            {
                _depthKm = value;
            }
        }

        public string MTFM { get; set; }


        public virtual double? Strike { get; set; }

        public virtual double? Dip { get; set; }

        public virtual double? Slip { get; set; }

        public int? SourceID { get; set; }

        public int? DuplicateID { get; set; }
        public bool IsDuplicate { get; set; }

        public string ShakeMap { get; set; } 

        public int? TsunamiID { get; set; }

        /// <summary>
        /// Raw kilometre value with no unit conversion. It shares the same backing field as Depth.
        /// </summary>
        public int DepthKm
        {
            get { return _depthKm; }
            set { _depthKm = value; }
        }

        private int GetDepth()
        {
            var value = _depthKm;
            if (CurrentUnits == UnitEnum.Miles)
            {
                value = ConvertKilometersToMiles(_depthKm);
            }
            return value;
        }


        public virtual string Country { get; set; }

        public int FeltRadius { get; set; }

        public int DamageRadius { get; set; }

        public string Source
        {
            get
            {
                // A non-zero SourceID wins and gives the enum name. A null or 0 SourceID falls
                // back to inferring the source from Link.
                return this.SourceID != null && this.SourceID != 0 ? ((OzQuakeModel.SourceEnum)this.SourceID).ToString() : GetSource();
            }
            private set { }
        }

        private string GetSource()
        {
            if (string.IsNullOrEmpty(Link))
            {
                return string.Empty;
            }
            // Checked in order and the first host match wins. A missing link or an unknown host
            // gives an empty string.
            if (Link.Contains("usgs.gov"))
            {
                return "USGS";
            }
            if (Link.Contains("gfz-potsdam.de"))
            {
                return "GFZ";
            }
            if (Link.Contains("emsc-csem.org"))
            {
                return "EMSC";
            }
            if (Link.Contains("ga.gov.au"))
            {
                return "GA";
            }
            if (Link.Contains("geonet.org.nz"))
            {
                return "GeoNet";
            }
            if (Link.Contains("nrcan.gc.ca"))
            {
                return "NRC";
            }
            if (Link.Contains("bgs.ac.uk"))
            {
                return "BGS";
            }
            if (Link.Contains("ssn.unam.mx"))
            {
                return "SSN";
            }
            return string.Empty;
        }

        private int GetDistance()
        {
            if (CurrentLongitude == 0 && CurrentLatitude == 0)
            {
                return 0;
            }
            // Rounded to whole kilometres before the miles conversion, so miles are rounded twice.
            int distance = GetDistanceHaversineKm(CurrentLatitude, CurrentLongitude, Latitude, Longitude);
            if (CurrentUnits == UnitEnum.Miles)
            {
                distance = ConvertKilometersToMiles(distance);
            }
            return distance;
        }

        public static int ConvertKilometersToMiles(int km)
        {
            return (int)Math.Round(0.621371192 * km);
        }

        public static int ConvertMilesToKilometers(int mi)
        {
            return (int)Math.Round(1.609344 * mi);
        }

        public static int ConvertMetersToFeet(int m)
        {
            // Example: 100 m gives 328 ft.
            return (int)Math.Round(3.28083 * m);
        }

        public static bool IsTooClose(double fromLatitude, double fromLongitude, double latitude, double longitude, double radiusKm)
        {
            // Inclusive, and it compares against the rounded whole-km distance. Example: 10.4 km
            // rounds to 10 and counts as within a 10 km radius.
            return GetDistanceKm(fromLatitude, fromLongitude, latitude, longitude) <= radiusKm;
        }

        public static double GetDistanceKm(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude)
        {
            return GetDistanceHaversineKm(fromLatitude, fromLongitude, toLatitude, toLongitude);
        }

        public static int GetDistanceHaversineKm(double lat1, double lon1, double lat2, double lon2)
        {
            // Mean Earth radius. Example: 0,0 to 1,0 gives c ≈ 0.017453 rad and 6371 × c ≈ 111.19,
            // so the result is 111 km, or 69 miles after conversion.
            int earthRadiusKm = 6371;
            double dLat = (lat2 - lat1).ToRad();
            double dLon = (lon2 - lon1).ToRad();
            lat1 = lat1.ToRad();
            lat2 = lat2.ToRad();
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            // The atan2 form keeps the central angle accurate from near 0 up to π.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double distance = earthRadiusKm * c;
            return (int)Math.Round(distance);
        }

        public int Distance
        {
            get { return GetDistance(); }
            // Ignores assigned values. Distance is always recomputed from the current position and
            // units.
            private set { }
        }

        /// <summary>
        /// Static, so changing the units changes Depth and Distance for every instance at once.
        /// </summary>
        public static UnitEnum CurrentUnits
        {
            get { return _currentUnits; }
            set { _currentUnits = value; }
        }

    }

    internal static class DoubleExtension
    {
        public static double ToRad(this double degrees)
        {
            // Example: 180 degrees gives π.
            return degrees * (Math.PI / 180);
        }
    }
}
