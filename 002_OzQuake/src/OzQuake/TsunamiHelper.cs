/*
 * Loads tsunami records from the remote service, either for a date range or for a single id, and
 * maps each model record to the app's Tsunami type. Both loaders catch and log any failure instead
 * of throwing, so callers always receive a list or an object.
 */
using System;
using System.Diagnostics;
using OzQuakeModel;
using com.brilavan.utils;
using System.Collections.Generic;

namespace OzQuake
{
    public class TsunamiHelper
    {
        public static List<Tsunami> GetTsunamiList(DateTime fromDate, DateTime toDate)
        {
            System.Diagnostics.Debug.WriteLine("Getting latest quakes");
            var list = new List<Tsunami>();
            try
            {
                List<OzQuakeModel.Tsunami> items = ServiceRepository.GetTsunamis(fromDate, toDate, 0, 0, "");
                // A null result throws here and is caught, giving an empty list.
                foreach (var item in items)
                {
                    list.Add(GetTsunamiFromModel(item));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("GetQuakesList failed with error: " + ex.Message);
            }
            return list;
        }

        public static Tsunami GetTsunami(int id)
        {
            System.Diagnostics.Debug.WriteLine("Getting latest quakes");
            // The item starts as an empty Tsunami, so a failed fetch, including a null result,
            // returns that blank object rather than null.
            var item = new Tsunami();
            try
            {
                OzQuakeModel.Tsunami result = ServiceRepository.GetTsunami(id);
                item = GetTsunamiFromModel(result);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("GetQuakesList failed with error: " + ex.Message);
            }
            return item;
        }

        /// <summary>
        /// Fields are copied one to one except depth, which is rounded with halves going away from
        /// zero, so 2.5 km gives 3.
        /// </summary>
        public static Tsunami GetTsunamiFromModel(OzQuakeModel.Tsunami tsunami)
        {
            return new Tsunami
            {
                ID = tsunami.ID,
                Depth = (int)Math.Round(tsunami.DepthKm, MidpointRounding.AwayFromZero),
                Latitude = tsunami.Latitude,
                Link = tsunami.Link,
                Longitude = tsunami.Longitude,
                Magnitude = (double)tsunami.Magnitude,
                Name = tsunami.Name,
                TimeUtc = tsunami.DateAndTimeUTC,
                SourceID = tsunami.SourceID,
                Country = tsunami.Country,
                BulletinLink = tsunami.BulletinLink,
                WarningCenter = tsunami.WarningCenter,
                QuakeId = tsunami.QuakeId,
            };
        }
     }
}
