/*
 * Keeps a static list of the user's saved places, each with coordinates, optional magnitude and
 * distance thresholds, and a sound. The list is stored as XML in shared preferences under
 * "MyPlaces". Loading and saving both keep an entry named CurrentLocationLabel holding the
 * device's current position. Public methods fill the static list on demand through GetMyPlaces,
 * change it, and call Save. Save rewrites the whole XML and then re-registers the stored device
 * token with ServiceRepository.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Text;
using System.Xml;
using Android.Content;
using Android.Preferences;
using BrilaVan.Utils;
using com.brilavan.utils;


namespace OzQuake
{
    public class MyPlace
    {
        public bool PlaySoundInSilentMode { get; set; } = false;

        /// <summary>
        /// Shared cache of the stored list. It stays null until GetMyPlaces, EnsureMyPlaces or
        /// AddMyPlace fills it, and lookups return null until then.
        /// </summary>
        static private List<MyPlace> MyPlaces;

        public MyPlace() {}

        public MyPlace(string name, double latitude, double longitude)
        {
            Name = name;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Name { get; set; }
        public Double Latitude { get; set; }
        public Double Longitude { get; set; }
        public int? Magnitude { get; set; }
        public int? Distance { get; set; }

        [XmlIgnore]
        public string Display
        {
            // Unnamed places show their coordinates to four decimals. Example: Latitude -33.8688
            // and Longitude 151.2093 give "Lat: -33.8688, Lon: 151.2093".
            get
            {
                var p = "Lat: {0:0.0000}, Lon: {1:0.0000}";
                return !string.IsNullOrEmpty(Name) ? Name : string.Format(p, Latitude, Longitude);
            }
            private set { }
        }

        public static bool IsUpdated { get; set; }
        
        private const string strMyPlacesSettingName = "MyPlaces";

        public string Sound { get; set; }

        public static List<MyPlace> GetMyPlaces()
        {
            Debug.WriteLine(@"GetMyPlaces");
            var xml = LoadFromSettings();
            var myCurrentLocation = CurrentLocationHelper.GetCurrentLocation();

            // Nothing is stored. The result holds only the current location, if one is available,
            // and the cache is set only in that case.
            if (xml == null)
            {
                var places = new List<MyPlace>();
                if (myCurrentLocation !=null)
                {
                    places.Add(myCurrentLocation);
                    MyPlaces = places;
                }
                return places;
            }
            Debug.WriteLine(@"Xml: " + xml);

            try
            {
                var serializer = new XmlSerializer(typeof (List<MyPlace>));
                var reader = new StringReader(xml);
                var r = new XmlTextReader(reader);
                r.DtdProcessing = DtdProcessing.Prohibit;
                var places = (List<MyPlace>) serializer.Deserialize(r);
                // existing places - insert current if needed
                var loc = places.Where(e => (e != null && e.Name == CurrentLocationLabel)).FirstOrDefault();
                if (myCurrentLocation != null)
                {
                    if (loc == null)
                    {
                        places.Insert(0, myCurrentLocation);
                    }
                    else
                    {
                        loc.Latitude = myCurrentLocation.Latitude;
                        loc.Longitude = myCurrentLocation.Longitude;
                    }
                }
                // new place - remove deprecated current location entry
                if (CurrentLocationLabel != "Current Location")
                {
                    loc = places.Where(e => (e != null && e.Name == "Current Location")).FirstOrDefault();
                    if (loc != null)
                        places.Remove(loc);
                }

                MyPlaces = places;
                return places;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"Failed to read XML with error: " + ex.Message);
                var defaultPlaces = new List<MyPlace>();
                // The list may hold a null here if no location is available. Save removes nulls
                // before writing.
                defaultPlaces.Insert(0, myCurrentLocation);
                MyPlaces = defaultPlaces;

                return defaultPlaces;
            }
        }

        /// <summary>
        /// Loads once and saves straight away, so the stored XML gains the current-location entry
        /// if it had none.
        /// </summary>
        public static void EnsureMyPlaces()
        {
            Debug.WriteLine(@"EnsureMyPlaces");
            if (MyPlaces == null)
            {
                MyPlaces = GetMyPlaces();
                Save();
            }
        }

        public static void AddMyPlace(MyPlace myPlace)
        {
            Debug.WriteLine(@"AddMyPlace");
        
            if (myPlace == null)
                return;
        
            if (MyPlaces == null)
            {
                MyPlaces = GetMyPlaces();
            }
            MyPlaces.Add(myPlace);
            Save();
            // Runs after Save, so the place is stored before any background geocoding renames it
            // and saves again.
            myPlace.UpdateName();
        }

        private bool IsSameLocation(MyPlace e)
        {
            // Uses exact double equality, so only identical coordinates count as the same place.
            return e != null && e.Latitude == Latitude && e.Longitude == Longitude;
        }

        public static MyPlace GetMyPlaceByName(string name)
        {
            Debug.WriteLine(@"GetMyPlaceByName: " + name);
            if (MyPlaces == null)
                return null;

            var myPlace = MyPlaces.Where(e => (e != null && e.Name == name)).FirstOrDefault();
            if (myPlace == null)
            {
                // Second pass matches the Display text, which lets unnamed places be found by
                // their "Lat: …, Lon: …" string.
                myPlace = MyPlaces.Where(e => (e != null && e.Display == name)).FirstOrDefault();
            }
            return myPlace;
        }

        public static void RemoveMyPlaceByName(string name)
        {
            Debug.WriteLine(@"RemoveMyPlaceByName: " + name);
            var place = GetMyPlaceByName(name);
            if (place != null)
            {
                RemoveMyPlace(place);
            }
        }

        public static void RemoveMyPlace(MyPlace myPlace)
        {
            Debug.WriteLine(@"RemoveMyPlace: " + myPlace?.Name);
            if (MyPlaces == null || myPlace == null)
                return;

            MyPlaces.Remove(myPlace);
            Save();
        }

        public static string CurrentLocationLabel = "Current Location";

        public void UpdateName()
        {
            Debug.WriteLine(@"UpdateName");
            if (!string.IsNullOrEmpty(Name))
                return;

            // Returns at once. The lookup runs on a thread-pool thread and changes the shared list
            // later.
            System.Threading.ThreadPool.QueueUserWorkItem(async (e) =>
            {
                var name = await GeocodingHelper.GetLocationsByCoordinate(Latitude, Longitude);
                if (!string.IsNullOrEmpty(name) && MyPlaces != null)
                {
                    Debug.WriteLine(@"UpdateName: " + name);
                    // Renames the first cached place with identical coordinates, which may be a
                    // different object from this one.
                    var myPlace = MyPlaces.Where(f => IsSameLocation(f)).FirstOrDefault();
                    if (myPlace != null)
                    {
                        myPlace.Name = name;
                        Save();
                    }
                }
            });
        }

        public static void Save()
        {
            Debug.WriteLine(@"Save");
            if (MyPlaces == null)
                MyPlaces = new List<MyPlace>();

            string name = CurrentLocationLabel;
            // Guarantees a current-location entry at index 0 before writing, as long as the helper
            // returns a location.
            var currentLoc = MyPlaces.Where(e => (e != null && e.Name == name)).FirstOrDefault();
            if (currentLoc == null)
            {
                Debug.WriteLine(@"No Current Location found - inserting current location");
                var myCurrentLocation = CurrentLocationHelper.GetCurrentLocation();
                if (myCurrentLocation != null)
                {
                    MyPlaces.Insert(0, myCurrentLocation);
                }
            }

            MyPlaces.RemoveAll(item => item == null);

            var serializer = new XmlSerializer(typeof(List<MyPlace>));
            var sb = new StringBuilder();
            var writer = new StringWriter(sb);
            serializer.Serialize(writer, MyPlaces);
            var xml = sb.ToString();
            Debug.WriteLine(@"Xml: " + xml);
            SaveToSettings(xml);
            IsUpdated = true;
            // Every save reads the "deviceToken" setting and passes it to
            // ServiceRepository.RegisterDeviceToken with an empty second argument.
            var deviceToken = GetStringSetting("deviceToken");
            ServiceRepository.RegisterDeviceToken(deviceToken, "");
        }

        private static void SaveToSettings(string xml)
        {
            Debug.WriteLine(@"SaveToSettings");
            SetStringSetting(strMyPlacesSettingName, xml);

        }

        private static string LoadFromSettings()
        {
            Debug.WriteLine(@"LoadFromSettings");
            return GetStringSetting(strMyPlacesSettingName);
        }

        public static void SetStringSetting(string name, string value)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(com.brilavan.utils.AssetsHelper.ApplicationContext);
            var editor = preferences.Edit();
            // Remove then PutString on one editor, and Commit applies both in a single synchronous
            // write.
            editor.Remove(name);
            editor.PutString(name, value);
            editor.Commit();
        }

        public static string GetStringSetting(string name)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(com.brilavan.utils.AssetsHelper.ApplicationContext);
            // A missing key returns the empty-string default passed here.
            return preferences.GetString(name, string.Empty);
        }

    }
}
