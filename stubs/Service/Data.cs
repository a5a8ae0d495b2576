// Replacement service: the sample data (stubs/Service/data) and the shapes the app's service contracts use.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace OzQuakeStubService
{
    /// <summary>A quake of data/quakes.json; times are hours before the service's start.</summary>
    public class QuakeData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public decimal Magnitude { get; set; }
        public decimal DepthKm { get; set; }
        public double HoursAgo { get; set; }
        public string Source { get; set; }
        public string Link { get; set; }
        public string MTFM { get; set; }
        public double? Strike { get; set; }
        public double? Dip { get; set; }
        public double? Slip { get; set; }
        public string MomentTensorImage { get; set; }
        public int? DuplicateID { get; set; }
        public bool IsDuplicate { get; set; }
        public string Country { get; set; }
        public string ShakeMap { get; set; }
        public int? TsunamiID { get; set; }
        public int Views { get; set; }
        public int FeltIts { get; set; }
    }

    public class TsunamiData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public decimal Magnitude { get; set; }
        public decimal DepthKm { get; set; }
        public double HoursAgo { get; set; }
        public string Source { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public string Country { get; set; }
        public string WarningCenter { get; set; }
        public int? QuakeId { get; set; }
        public string Bulletin { get; set; }
        public string Image { get; set; }
    }

    public class GazetteerPlace
    {
        public string Name { get; set; }
        public string Locality { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class VolcanoData
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Elevation { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public bool Active { get; set; }
    }

    public class AppData
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
    }

    public class NagMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Url { get; set; }
    }

    /// <summary>The quake search the app posts (its CustomFilter and saved places).</summary>
    public class SearchRequest
    {
        public int Magnitude { get; set; }
        public int? NumberOfDays { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int StartIndex { get; set; }
        public int NumberOfItems { get; set; }
        public string Source { get; set; }
        public int Depth { get; set; }
        public int Distance { get; set; }
        public bool ShowDuplicatedReports { get; set; }
        public List<Place> Places { get; set; }
    }

    public class Place
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Token { get; set; }
        public int? Magnitude { get; set; }
        public int? Distance { get; set; }
        public string Sound { get; set; }
        public bool? PlaySoundInSilentMode { get; set; }
    }

    public class Registration
    {
        public string Token { get; set; }
        public Guid? AppID { get; set; }
        public List<Place> Places { get; set; }
        public DateTime UpdatedDate { get; set; }
    }

    public class TestNotification
    {
        public string Token { get; set; }
        public string Sound { get; set; }
        public bool PlaySoundInSilentMode { get; set; }
        public DateTime SentDate { get; set; }
        public bool Registered { get; set; }
    }

    public class Data
    {
        public string Folder;
        public List<QuakeData> Quakes = new List<QuakeData>();
        public List<TsunamiData> Tsunamis = new List<TsunamiData>();
        public List<GazetteerPlace> Places = new List<GazetteerPlace>();
        public List<VolcanoData> Volcanoes = new List<VolcanoData>();
        public Dictionary<string, List<AppData>> Apps = new Dictionary<string, List<AppData>>();
        public Dictionary<string, NagMessage> NagMessages = new Dictionary<string, NagMessage>();

        static T Load<T>(string folder, string name, T empty)
        {
            var path = Path.Combine(folder, name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? empty : empty;
        }

        public static Data Load(string folder)
        {
            var d = new Data { Folder = folder };
            d.Quakes = Load(folder, "quakes.json", d.Quakes);
            d.Tsunamis = Load(folder, "tsunamis.json", d.Tsunamis);
            d.Places = Load(folder, "places.json", d.Places);
            d.Volcanoes = Load(folder, "volcanoes.json", d.Volcanoes);
            d.Apps = Load(folder, "apps.json", d.Apps);
            d.NagMessages = Load(folder, "nag.json", d.NagMessages);
            return d;
        }

        /// <summary>The bytes of a file of the data folder's images/, or null.</summary>
        public byte[] Image(string name)
        {
            var path = Path.Combine(Folder, "images", name ?? "");
            return name != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
