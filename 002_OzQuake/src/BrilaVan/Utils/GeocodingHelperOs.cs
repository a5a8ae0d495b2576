/*
 * Resolves coordinates to an address and place names to coordinates through the Nominatim service,
 * with the same two method signatures as GeocodingHelper. Each method builds a URL, lets
 * RestWebService fetch the JSON and deserialise it into NominatimRootObject, and logs to the
 * console. Unlike GeocodingHelper, exceptions from the request are caught and logged. On failure,
 * callers get an empty string or an empty list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using OzQuake;
using ISOLanguageHelper = OzQuake.ISOLanguageHelper;

namespace BrilaVan.Utils
{
    /// <summary>
    /// OpenStreetMap based geo coder
    /// Free, open source, no API key, but only used in Aus and has no definitions for bulit up areas 
    /// so is not as accurate as Google Api for resolving addresses.
    /// So we have used this as an alternate to GeocodingHelper (Google) only for Aus.
    /// </summary>
    public class GeocodingHelperOs
    {
        /// <summary>
        /// Address parts returned when address details are included; any part missing from the
        /// reply stays null.
        /// </summary>
        public class Address
        {
            public string house_number { get; set; }
            public string road { get; set; }
            public string neighbourhood { get; set; }
            public string village { get; set; }
            public string town { get; set; }
            public string city { get; set; }
            public string county { get; set; }
            public string state_district { get; set; }
            public string state { get; set; }
            public string postcode { get; set; }
            public string country { get; set; }
            public string country_code { get; set; }
        }

        /// <summary>
        /// One Nominatim place: the reverse call deserialises a single object and the search call a
        /// list of them. The code treats a non-empty error as a failed lookup.
        /// </summary>
        public class NominatimRootObject
        {
            public int place_id { get; set; }
            public string licence { get; set; }
            public string osm_type { get; set; }
            public long osm_id { get; set; }
            public double lat { get; set; }
            public double lon { get; set; }
            public int place_rank { get; set; }
            public string category { get; set; }
            public string type { get; set; }
            public double importance { get; set; }
            public string addresstype { get; set; }
            public string name { get; set; }
            public string display_name { get; set; }
            public Address address { get; set; }
            public IList<string> boundingbox { get; set; }
            public string error { get; set; }
        }

        /// <summary>
        /// Zoom level sent with the reverse lookup, which sets how detailed the returned address
        /// is.
        /// </summary>
        private const int Zoom = 10;

        const string NominatimReverseUri =
            "https://nominatim.openstreetmap.org/reverse?lat={0}&lon={1}&format=json&zoom={2}&accept-language={3}";

        /// <summary>
        /// The search URL has no language parameter, so ISOLanguageHelper does not set the reply's
        /// language; polygon=1 and addressdetails=1 ask for outlines and the Address block.
        /// </summary>
        const string NominatimForwardUri =
            "https://nominatim.openstreetmap.org/search?q={0}&format=json&polygon=1&addressdetails=1";

        public static async Task<string> GetLocationsByCoordinate(double lat, double lng)
        {
            Console.WriteLine("GetLocationsByCoordinate: " + lat + ", " + lng);

            var culture = new CultureInfo("en-US");
            var language = ISOLanguageHelper.GetCurrentLanguage();
            // The en-US culture keeps a dot decimal separator in lat and lon, so -35.5 is sent as
            // "-35.5" whatever the device locale.
            var url = string.Format(NominatimReverseUri, lat.ToString(culture), lng.ToString(culture), Zoom, language);

            try
            {
                var res = await RestWebService.GetDataAsync<NominatimRootObject>(new Uri(url));

                // A null reply also reaches the else branch, where res?.error keeps the log line
                // from throwing.
                if (res != null && string.IsNullOrEmpty(res.error))
                {
                    var address = res.display_name;
                    // An empty display_name falls through to the empty-string return, which is the
                    // same result a failure gives.
                    if (!string.IsNullOrEmpty(address))
                    {
                        Console.WriteLine($"Found address: {address} for {lat}, {lng}");
                        return address;
                    }
                }
                else
                {
                    Console.WriteLine("GetLocationsByCoordinate failed, web service returned error: " + res?.error);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("GetLocationsByCoordinate failed with error: " + e.Message);
            }
            return string.Empty;
        }

        public static async Task<List<MyPlace>> GetCoordinatesByName(string name)
        {
            Console.WriteLine("GetCoordinatesByName: " + name);

            // Uri.EscapeDataString turns "Alice Springs" into "Alice%20Springs"; because it runs
            // before the try, a null name throws to the caller.
            var url = string.Format(NominatimForwardUri, Uri.EscapeDataString(name));
            var result = new List<MyPlace>();

            try
            {
                var res = await RestWebService.GetDataAsync<List<NominatimRootObject>>(new Uri(url));

                // A null list is logged and gives an empty result rather than null.
                if (res != null)
                {
                    Console.WriteLine("Found locations: " + res.Count);
                    foreach (var item in res)
                    {
                        // Items that are null or carry an error are skipped, so the remaining
                        // items are still returned.
                        if (item != null && string.IsNullOrEmpty(item.error))
                        {
                            result.Add(new MyPlace
                            {
                                Name = item.display_name, Latitude = item.lat,
                                Longitude = item.lon
                            });
                        }
                        else
                        {
                            Console.WriteLine("GetCoordinatesByName failed, web service returned error: " + item?.error);
                        }
                    }
                }
                else
                {
                    Console.WriteLine("GetCoordinatesByName failed, web service returned nothing");
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("GetCoordinatesByName failed with error: " + e.Message);
            }
            return result;
        }
    }
}
