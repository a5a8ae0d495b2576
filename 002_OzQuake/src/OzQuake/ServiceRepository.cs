/*
 * Wraps the OzQuake web service: quake searches, tsunami lists and images, per-quake view and
 * felt-it counters, device registration and test notifications. The synchronous calls go through
 * Get, which blocks for the result, while the counter and image calls return tasks. The saved
 * places, read from the "MyPlaces" setting with the current location put first, go with both quake
 * searches and device registration. The sizes of the last quake and tsunami lists stay in static
 * fields for the two count getters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using BrilaVan.Utils;
using com.brilavan.utils;

namespace OzQuake
{
    /// <summary>
    /// Client of the OzQuake web service. The blocking calls run on the thread pool so that they
    /// do not wait on the caller's synchronisation context.
    /// </summary>
    public class ServiceRepository
    {
        const string BaseUri = "https://service.ozquake.example/api/";

        /// <summary>
        /// Set only by GetRecentQuakesRest, so it reads 0 until the first search.
        /// </summary>
        static int recentQuakesCount;
        /// <summary>
        /// Set only by GetTsunamis.
        /// </summary>
        static int recentTsunamisCount;

        static Uri GetUri(string path) => new Uri(BaseUri + path);

        /// <summary>
        /// A null method means GET, and content is handed to the REST call as the request body.
        /// GetResult rethrows a failure, so callers without a try/catch get the exception.
        /// </summary>
        static T Get<T>(string path, HttpMethod method = null, object content = null)
        {
            return Task.Run(() => RestWebService.GetDataAsync<T>(GetUri(path), method ?? HttpMethod.Get, content)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The places saved by MyPlace (read without touching its list), the current location first with
        /// its saved alert settings and its coordinates refreshed, as MyPlace.GetMyPlaces does.
        /// </summary>
        static List<OzQuakeModel.Place> GetSavedPlaces(string token)
        {
            // If the setting is empty or cannot be read, this list stays empty and the current
            // location still comes through alone.
            var places = new List<MyPlace>();
            var xml = Setting.GetSetting("MyPlaces");
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    // A document that carries a DTD throws here and ends in the catch, leaving the
                    // list empty.
                    var r = new XmlTextReader(new StringReader(xml)) { DtdProcessing = DtdProcessing.Prohibit };
                    places = (List<MyPlace>)new XmlSerializer(typeof(List<MyPlace>)).Deserialize(r);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Failed to read places: " + ex.Message);
                }
            }
            var current = CurrentLocationHelper.GetCurrentLocation();
            var saved = places.FirstOrDefault(e => e != null && e.Name == MyPlace.CurrentLocationLabel) ?? current;
            // This removes nulls and every current-location entry, so that entry appears once, at
            // index 0. For example, [Home, Current, null, Work] becomes [Current, Home, Work], and
            // Current gets fresh coordinates.
            places.RemoveAll(e => e == null || e.Name == MyPlace.CurrentLocationLabel);
            saved.Latitude = current.Latitude;
            saved.Longitude = current.Longitude;
            places.Insert(0, saved);
            // Display, not Name, becomes the server's place name. The token is null for searches
            // and the device token for registration.
            return places.Select(e => new OzQuakeModel.Place
            {
                Name = e.Display, Latitude = e.Latitude, Longitude = e.Longitude, Token = token,
                Magnitude = e.Magnitude, Distance = e.Distance, Sound = e.Sound, PlaySoundInSilentMode = e.PlaySoundInSilentMode,
            }).ToList();
        }

        /// <summary>
        /// Searches under the shared filter, near the saved places.
        /// </summary>
        public static List<OzQuakeModel.Quake> GetRecentQuakesRest(int count)
        {
            // With no shared filter set, a default CustomFilter's values are sent.
            var f = CustomFilter.Filter ?? new CustomFilter();
            // NumberOfItems comes from count, not from the filter. The object is sent as the POST
            // body.
            var request = new
            {
                f.Magnitude, f.NumberOfDays, f.StartDate, f.EndDate, f.StartIndex, NumberOfItems = count,
                f.Source, f.Depth, f.Distance, f.ShowDuplicatedReports, Places = GetSavedPlaces(null),
            };
            var result = Get<OzQuakeService.AdvancedSearchResult>("quakes/search", HttpMethod.Post, request);
            // A null result or list gives an empty list, so recentQuakesCount becomes 0.
            var list = result?.List ?? new List<OzQuakeModel.Quake>();
            recentQuakesCount = list.Count;
            return list;
        }

        public static int GetRecentQuakesCount() => recentQuakesCount;

        public static int GetRecentTsunamisCount() => recentTsunamisCount;

        public static List<OzQuakeModel.Tsunami> GetTsunamis(DateTime from, DateTime to, int startIndex, int count, string source)
        {
            // Dates are sent in UTC in the round-trip "o" format, and the invariant culture keeps
            // the formatting independent of the device's locale. A null source is sent as an empty
            // value.
            var path = string.Format(CultureInfo.InvariantCulture, "tsunamis?from={0:o}&to={1:o}&start={2}&count={3}&source={4}",
                from.ToUniversalTime(), to.ToUniversalTime(), startIndex, count, Uri.EscapeDataString(source ?? ""));
            var list = Get<List<OzQuakeModel.Tsunami>>(path) ?? new List<OzQuakeModel.Tsunami>();
            recentTsunamisCount = list.Count;
            return list;
        }

        /// <summary>
        /// Unlike the list calls, a null reply comes back as null.
        /// </summary>
        public static OzQuakeModel.Tsunami GetTsunami(int id) => Get<OzQuakeModel.Tsunami>("tsunamis/" + id);

        /// <summary>
        /// The task is returned unawaited, so a failure reaches whoever awaits it.
        /// </summary>
        public static Task<byte[]> GetTsunamiImageAsync(int id) => RestWebService.GetDataAsync<byte[]>(GetUri("tsunamis/" + id + "/image"));

        public static Task<byte[]> GetQuakeMomentTensorImage(QuakeInfo quake) => RestWebService.GetDataAsync<byte[]>(GetUri("quakes/" + quake.ID + "/momenttensor"));

        /// <summary>
        /// A count that cannot be fetched reads as the one the quake already has.
        /// </summary>
        static async Task<int> GetCount(string path, int fallback, HttpMethod method = null, object content = null)
        {
            try
            {
                // Reading the reply as int? lets a null reply use the fallback too. For example,
                // with FeltItCount 7, a failed UpdateQuakeFeltIts(quake, -1) gives 6.
                return await RestWebService.GetDataAsync<int?>(GetUri(path), method ?? HttpMethod.Get, content) ?? fallback;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Count failed: " + ex.Message);
                return fallback;
            }
        }

        public static Task<int> GetQuakeViews(QuakeInfo quake) => GetCount("quakes/" + quake.ID + "/views", quake.Views);

        /// <summary>
        /// The fallback is the local count plus one, so a failed post still counts the view
        /// locally: 41 views give 42.
        /// </summary>
        public static Task<int> UpdateQuakeViews(QuakeInfo quake) => GetCount("quakes/" + quake.ID + "/views", quake.Views + 1, HttpMethod.Post, new { Change = 1 });

        public static Task<int> GetQuakeFeltIts(QuakeInfo quake) => GetCount("quakes/" + quake.ID + "/feltits", quake.FeltItCount);

        /// <summary>
        /// n is 1 when the user felt the quake and -1 when that is taken back.
        /// </summary>
        public static Task<int> UpdateQuakeFeltIts(QuakeInfo quake, int n) => GetCount("quakes/" + quake.ID + "/feltits", quake.FeltItCount + n, HttpMethod.Post, new { Change = n });

        /// <summary>
        /// Registers the device's push token with its saved places, so alerts follow them. Nothing is
        /// sent before a token has been issued.
        /// </summary>
        public static async Task RegisterDeviceToken(string token, string appId)
        {
            if (string.IsNullOrEmpty(token))
                return;
            try
            {
                // Passing the token stamps it on every place that is sent.
                var places = GetSavedPlaces(token);
                Guid id;
                // An appId that is not a GUID is sent as null rather than failing the call.
                var request = new { Token = token, AppID = Guid.TryParse(appId, out id) ? id : (Guid?)null, Places = places };
                // The bool reply is not used. A failure is only logged.
                await RestWebService.GetDataAsync<bool>(GetUri("devices"), HttpMethod.Post, request);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RegisterDeviceToken failed: " + ex.Message);
            }
        }

        public static async Task<bool> SendTestNotification(string token, string sound, bool playSoundInSilentMode)
        {
            try
            {
                var request = new { Token = token, Sound = sound, PlaySoundInSilentMode = playSoundInSilentMode };
                // Any failure reads as false.
                return await RestWebService.GetDataAsync<bool>(GetUri("notifications/test"), HttpMethod.Post, request);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("SendTestNotification failed: " + ex.Message);
                return false;
            }
        }
    }
}
