using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BrilaVan.Utils;

namespace OzQuake.Repository
{
    /// <summary>
    /// Volcano lists from the OzQuake web service, as XML in the shape of ActiveVolcanoes. Both calls
    /// block, so they run off the UI thread, and return null on failure so the caller tries again later.
    /// </summary>
    public static class VolcanoesHelper
    {
        const string VolcanoesUrl = "https://service.ozquake.example/volcanoes/";

        public static List<Volcano> GetAllVolcanoes()
        {
            return GetVolcanoes("all.xml");
        }

        public static List<Volcano> GetActiveVolcanoes()
        {
            return GetVolcanoes("active.xml");
        }

        static List<Volcano> GetVolcanoes(string file)
        {
            try
            {
                string xml = Download(VolcanoesUrl + file);

                using (var reader = new StringReader(xml))
                {
                    var result = (ActiveVolcanoes)new XmlSerializer(typeof(ActiveVolcanoes)).Deserialize(reader);
                    return result?.Volcanoes?.ToList() ?? new List<Volcano>();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("GetVolcanoes failed with error: " + ex.Message);
                return null;
            }
        }

        static string Download(string url)
        {
            using (var httpClient = RestWebService.GetHttpClient())
            {
                return httpClient.GetStringAsync(url).GetAwaiter().GetResult();
            }
        }
    }
}
