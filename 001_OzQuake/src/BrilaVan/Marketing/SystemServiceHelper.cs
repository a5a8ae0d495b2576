using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaVan.Utils;

namespace BrilaVan.Marketing
{
    /// <summary>
    /// Calls to the maker's marketing service.
    /// </summary>
    public static class SystemServiceHelper
    {
        const string MoreAppsUrl = "https://marketing.brilavan.example/api/apps/";

        /// <summary>
        /// The maker's other apps; blocks, so it runs off the UI thread. An empty list when the call fails.
        /// </summary>
        public static List<AppInfo> GetMoreAppsRest(string id)
        {
            try
            {
                return Task.Run(() => RestWebService.GetDataAsync<List<AppInfo>>(new Uri(MoreAppsUrl + id))).GetAwaiter().GetResult()
                    ?? new List<AppInfo>();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("GetMoreAppsRest failed with error: " + ex.Message);
                return new List<AppInfo>();
            }
        }
    }
}
