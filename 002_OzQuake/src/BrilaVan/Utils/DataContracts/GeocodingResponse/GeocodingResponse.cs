/*
 * Classes matching a geocoding JSON reply, which RestWebService deserialises when GeocodingHelper
 * looks up an address or a coordinate. RootObject holds the status and results; each result
 * carries its address parts, formatted text and geometry. The geometry's location is the point in
 * degrees, and its viewport and bounds are boxes made of a Northeast and a Southwest corner.
 */
using System.Collections.Generic;

namespace BrilaVan.Utils.DataContracts.GeocodingResponse
{
    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Northeast
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Southwest
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Viewport
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    public class Bounds
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
        public string location_type { get; set; }
        public Viewport viewport { get; set; }
        /// <summary>
        /// Json.NET leaves this null when the reply has no bounds key.
        /// </summary>
        public Bounds bounds { get; set; }
    }

    public class Result
    {
        public List<AddressComponent> address_components { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
        public List<string> types { get; set; }
    }

    public class RootObject
    {
        public List<Result> results { get; set; }
        public string status { get; set; }
    }
}
