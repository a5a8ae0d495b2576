/*
 * Holds the quake-list filter: minimum magnitude, day span, depth, distance, source, date range
 * and paging, with defaults set in the constructor. The sort order is not kept on the object: each
 * read of SortBy goes to the default Android shared preferences and each write goes back to them.
 * GetCustomFilter builds a filter from separate stored settings. Save writes the static Filter
 * instance as XML into the same preferences and marks it updated.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Android.Content;
using Android.Preferences;
using Android.Util;
using com.brilavan.utils;

namespace OzQuake
{
    public class CustomFilter
    {
        /// <summary>
        /// Page size. The constructor copies it into NumberOfItems, so a new filter asks for 300
        /// items starting at StartIndex 0.
        /// </summary>
        public const int NumberOfItemsPerPage = 300;
        private const string SortByKeyName = "sort_by";
        /// <summary>
        /// Shared instance. IsStandard and Save read this field, not the instance they are called
        /// on, so it must be assigned before either runs.
        /// </summary>
        public static CustomFilter Filter;
        private const int DefaultMagnitude = 4;
        private const int DefaultNumberOfDays = 7;
        private const int DefaultStartIndex = 0;
        private const int DefaultDepth = 0;
        private const int DefaultDistance = 0;

        public bool ShowDuplicatedReports { get; set; } = false;
        private const string strCustomFilterSettingName = "Custom Filter";
        private SortByEnum _sortBy = SortByEnum.Date;
        private SortDirection _sortDirection = SortDirection.Descending;
        /// <summary>
        /// Empty source means no source restriction. IsStandard also treats a null Source as equal
        /// to this.
        /// </summary>
        private string DefaultSource = string.Empty;

        public CustomFilter()
        {
            Magnitude = DefaultMagnitude;
            NumberOfDays = DefaultNumberOfDays;
            StartIndex = DefaultStartIndex;
            NumberOfItems = NumberOfItemsPerPage;
            Source = DefaultSource;
            Depth = DefaultDepth;
            Distance = DefaultDistance;
        }

        /// <summary>
        /// Excluded from the XML written by Save, so it is never restored from storage.
        /// </summary>
        [XmlIgnore]
        public bool ShowMostRecent { get; set; }

        public int Magnitude { get; set; }
        public int? NumberOfDays { get; set; }
        public int StartIndex { get; set; }
        public int NumberOfItems { get; set; }
        public string Source { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? StartDate { get; set; }

        [XmlIgnore]
        public static ISharedPreferences DefaultPreferences
        {
            set { }
            get { return PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext); }
        }

        /// <summary>
        /// Stored under "sort_by" rather than in the XML, because XmlIgnore keeps it out of Save's
        /// output.
        /// </summary>
        [XmlIgnore]
        public SortByEnum SortBy
        {
            get
            {
                if (DefaultPreferences != null)
                {
                    // Any stored text other than the four names below, including an empty or
                    // missing value, falls back to Date. Example: "Views" gives Views, "views"
                    // gives Date.
                    var s = DefaultPreferences.GetString(SortByKeyName, string.Empty);
                    switch (s)
                    {
                        case "Magnitude":
                            _sortBy = SortByEnum.Magnitude;
                            break;
                        case "Distance":
                            _sortBy = SortByEnum.Distance;
                            break;
                        case "Depth":
                            _sortBy = SortByEnum.Depth;
                            break;
                        case "Views":
                            _sortBy = SortByEnum.Views;
                            break;
                        default:
                            _sortBy = SortByEnum.Date;
                            break;
                    }
                }

                // When preferences are unavailable, this returns whatever was last assigned,
                // starting from Date.
                return _sortBy;
            }
            set
            {
                _sortBy = value;
                if (DefaultPreferences != null)
                {
                    // The enum's ToString yields the same names the getter matches, so a value
                    // written here reads back unchanged.
                    var edit = DefaultPreferences.Edit();
                    edit.Remove(SortByKeyName);
                    edit.PutString(SortByKeyName, _sortBy.ToString());
                    edit.Commit();
                }
            }
        }

        public int Depth { get; set; }
        public int Distance { get; set; }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// True only when the shared Filter matches the defaults and ends today. A never-set EndDate
        /// or Source counts as its default.
        /// </summary>
        public bool IsStandard()
        {
            if (Filter.Depth == DefaultDepth &&
                Filter.Distance == DefaultDistance &&
                DateTime.Today == (Filter.EndDate ?? DateTime.Today) &&
                DefaultMagnitude == Filter.Magnitude &&
                DefaultSource == (Filter.Source ?? DefaultSource)
            )
            {
                return true;
            }

            return false;
        }

        public static CustomFilter GetCustomFilter()
        {
            object oXml = null;

            if (DefaultPreferences != null)
            {
                // Starts from constructor defaults, so any field whose setting fails to parse
                // keeps its default value.
                var filter = new CustomFilter();

                try
                {
                    // Parsing runs in this order. If a parse throws, the fields already parsed
                    // stay set and the later ones keep their defaults, because the empty catch
                    // returns the partly filled filter.
                    filter.Depth = Int32.Parse(Setting.GetSetting("filter_depth"));
                    filter.Distance = Int32.Parse(Setting.GetSetting("filter_distance"));
                    filter.Magnitude = Int32.Parse(Setting.GetSetting("filter_magnitude"));
                    filter.Source = Setting.GetSetting("filter_source_");
                }
                catch (Exception)
                {
                }
                return filter;
            }

            if (oXml == null)
            {
                return new CustomFilter();
            }
            Debug.WriteLine(@"Xml: " + oXml);

            try
            {
                var serializer = new XmlSerializer(typeof (CustomFilter));
                var reader = new StringReader(oXml.ToString());
                var r = new XmlTextReader(reader);
                r.DtdProcessing = DtdProcessing.Prohibit;
                var filter = (CustomFilter) serializer.Deserialize(r);

                if (filter == null)
                {
                    return new CustomFilter();
                }

                return filter;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"Failed to read XML with error: " + ex.Message);
                return new CustomFilter();
            }
        }

        public void Save()
        {
            var serializer = new XmlSerializer(typeof (CustomFilter));
            var sb = new StringBuilder();
            var writer = new StringWriter(sb);
            // Only the public, non-XmlIgnore properties of Filter end up in the XML, so
            // ShowMostRecent and SortBy are left out.
            serializer.Serialize(writer, Filter);
            var xml = sb.ToString();

            Debug.WriteLine(@"Xml: " + xml);
            if (DefaultPreferences != null)
            {
                ISharedPreferencesEditor editor = DefaultPreferences.Edit();
                // The old value is removed before the new XML is put in, and Commit writes both
                // changes together.
                editor.Remove(strCustomFilterSettingName);
                editor.PutString(strCustomFilterSettingName, xml);
                editor.Commit();
            }
            // Set on this instance, which may differ from the Filter instance that was serialized.
            IsUpdated = true;
        }


    }
}
