/*
 * Fetches recent quakes from the remote service and maps each model record to the QuakeInfo shape
 * the app displays. A first load resets the shared filter's start index and asks for the filter's
 * item count. A load-more call keeps the index and asks for one page.
 */
using System;
using System.Diagnostics;
using OzQuakeModel;
using com.brilavan.utils;
using System.Collections.Generic;

namespace OzQuake
{
	    public class QuakesHelper
    {
        public static List<QuakeInfo> GetQuakesList(bool isLoadMore = false)
        {
            System.Diagnostics.Debug.WriteLine("Getting latest quakes");
            var list = new List<QuakeInfo>();
            try
            {
                if (!isLoadMore) CustomFilter.Filter.StartIndex = 0;

                List<OzQuakeModel.Quake> items = ServiceRepository.GetRecentQuakesRest(isLoadMore ? CustomFilter.NumberOfItemsPerPage : CustomFilter.Filter.NumberOfItems);
                // A null result gives an empty list rather than an error.
                if (items != null)
                    foreach (var item in items)
                    {
                        list.Add(GetQuakeInfo(item));
                    }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the caller gets the items mapped so far, which
                // may be none.
                System.Diagnostics.Debug.WriteLine("GetQuakesList failed with error: " + ex.Message);
            }
            return list;
        }

        public static QuakeInfo GetQuakeInfo(OzQuakeModel.Quake quake)
        {
            // Depth is rounded with halves going away from zero, so 10.5 km gives 11 and 10.4
            // gives 10. Missing view and felt-it counts become 0.
            var item = new QuakeInfo
            {
                ID = quake.ID,
                Depth = (int)Math.Round(quake.DepthKm, MidpointRounding.AwayFromZero),
                Latitude = quake.Latitude,
                Link = quake.Link,
                Longitude = quake.Longitude,
                Magnitude = (double)quake.Magnitude,
                Name = quake.Name,
                TimeUtc = quake.DateAndTimeUTC,
                Views = quake.NumberOfViews.GetValueOrDefault(),
                FeltItCount = quake.NumberOfFeltIts.GetValueOrDefault(),
                MTFM = quake.MTFM,
                Strike = quake.Strike,
                Dip = quake.Dip,
                Slip = quake.Slip,
                SourceID = quake.SourceID,
                DuplicateID = quake.DuplicateID,
                IsDuplicate = quake.IsDuplicate == false,
                Country = quake.Country,
                ShakeMap = quake.ShakeMap,
                TsunamiID = quake.TsunamiID,
            };
            return item;
        }
    }
}
