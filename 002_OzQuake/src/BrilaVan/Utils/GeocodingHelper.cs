/*
 * Calls a web geocoding service through RestWebService, turning a coordinate into one address
 * string or a name into a list of MyPlace points. Both requests ask for results in the language
 * from ISOLanguageHelper. Exceptions thrown by RestWebService, such as NotConnectedException, are
 * not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BrilaVan.Utils.DataContracts.GeocodingResponse;
using OzQuake;
using ISOLanguageHelper = OzQuake.ISOLanguageHelper;

namespace BrilaVan.Utils
{
    public class GeocodingHelper
    {
        const string ServerAPIKey = "YOUR_GOOGLE_API_KEY";

        const string ReverseUri =
            "https://maps.googleapis.com/maps/api/geocode/json?latlng={0},{1}&key={2}&language={3}";

        const string ForwardUri = "https://maps.googleapis.com/maps/api/geocode/json?address={0}&key={1}&language={2}";

        public static async Task<string> GetLocationsByCoordinate(double lat, double lng)
        {
            Console.WriteLine("GeocodingHelper.GetLocationsByCoordinate: " + lat + ", " + lng);

            // Formats the coordinates with a dot decimal separator whatever the device locale:
            // -35.5 becomes "-35.5", never "-35,5", which would clash with the comma between lat
            // and lng in the query.
            var culture = new CultureInfo("en-US");
            var language = ISOLanguageHelper.GetCurrentLanguage();
            var url = string.Format(ReverseUri, lat.ToString(culture), lng.ToString(culture), ServerAPIKey, language);
            var result = string.Empty;

            var res = await RestWebService.GetDataAsync<RootObject>(new Uri(url));
            // Only the first result is used; a null reply or an empty list leaves the empty string
            // as the result.
            if (res != null && res.results != null && res.results.Count > 0)
            {
                result = res.results[0].formatted_address;
            }
            Console.WriteLine("GeocodingHelper.GetLocationsByCoordinate returned: " + result);
            return result;
        }

        public static async Task<List<MyPlace>> GetCoordinatesByName(string name)
        {
            Console.WriteLine("GeocodingHelper.GetCoordinatesByName: " + name);
            var language = ISOLanguageHelper.GetCurrentLanguage();
            // Escapes the name so spaces and reserved characters survive in the query: "Alice
            // Springs" becomes "Alice%20Springs".
            var url = string.Format(ForwardUri, Uri.EscapeDataString(name), ServerAPIKey, language);
            var result = new List<MyPlace>();

            var res = await RestWebService.GetDataAsync<RootObject>(new Uri(url));
            if (res != null && res.results != null)
            {
                Console.WriteLine("Found locations: " + res.results.Count);
                // Adds one MyPlace per result, in the order returned; a null reply gives an empty
                // list, not null.
                foreach (var item in res.results)
                {
                    result.Add(new MyPlace
                    {
                        Name = item.formatted_address, Latitude = item.geometry.location.lat,
                        Longitude = item.geometry.location.lng
                    });
                }
            }
            return result;
        }
    }

    public class SearchResult
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public string Name { get; set; }
    }
}
