/*
 * Preference whose dialog lets the user pick which seismic data sources to show. The choice is
 * stored under "filter_source_" as semicolon-separated source codes, and an empty value means all
 * sources. Row 0 is the all-sources row and excludes the others: checking it clears them, and
 * checking any other row unchecks it. When the dialog opens, saved codes are turned into display
 * names through Sources and the matching rows are checked. Every click rewrites both the setting
 * and the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.brilavan.utils;
using Java.Lang;
using Dialog = Android.App.Dialog;
using DialogFragment = Android.App.DialogFragment;

namespace OzQuake
{
    public class SourcesMultiSelectPrefrence : MultiSelectListPreference, IDialogInterfaceOnMultiChoiceClickListener, Preference.IOnPreferenceChangeListener, Preference.IOnPreferenceClickListener
    {
        /// <summary>
        /// Maps each source code to its display name; the empty key is the all-sources entry. Rows
        /// are matched by display name in both directions, so the preference's entries must use
        /// exactly these names.
        /// </summary>
        public static Dictionary<string, string> Sources = new Dictionary<string, string>
        {
            {string.Empty, Application.Context.Resources.GetString(Resource.String.AllSources) ?? "All Sources" },
            {"USGS", "U.S. Geological Survey" },
            {"GFZ", "German Research Centre for Geosciences" },
            {"EMSC", "European-Mediterranean Seismological Centre" },
            {"GA", "Geoscience Australia" },
            {"GeoNet", "GeoNet New Zealand" },
            {"NRC", "Natural Resources Canada" },
            {"BGS", "British Geological Survey" },
            {"SSN", "Servicio Sismológico Nacional" },
            {"CEDC", "China Earthquake Data Centre" },
            {"CSN", "Centro Sismologico Nacional, Universidad de Chile" },
            {"ICGC", "Institut Cartografic i Geologic de Catalunya" },
            {"IGEPN", "Institut Geofisico Escuela Politécnica Nacional" },
            {"IGN", "National Geographic Institute" },
            {"IMO", "Islandic Meterological Office" },
            {"INETER", "Instituto Nicaragüense de Estudios de Territoriales" },
            {"INGV", "Instituto de Nazionale di Geofisica e Vulcanologia" },
            {"SED", "Swiss Seismological Service" },
            {"UOA", "University of Athens" },
            {"IRIS", "Incorporated Research Institutes for Seismology" },
            {"INPRES", "Instituto Nacional de Prevención Sísmica" },
            {"AEC", "Alaska Earthquake Center"}
        };

        /// <summary>
        /// Only this constructor, the one used for XML inflation, also registers the click
        /// listener; both listeners simply accept every change.
        /// </summary>
        public SourcesMultiSelectPrefrence(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            OnPreferenceChangeListener = this;
            OnPreferenceClickListener = this;
        }

        public SourcesMultiSelectPrefrence(Context context) : base(context)
        {
            this.OnPreferenceChangeListener = this;
        }


        protected override void OnPrepareDialogBuilder(AlertDialog.Builder builder)
        {
            base.OnPrepareDialogBuilder(builder);

            // Sets this class as the multi-choice listener, so OnClick sees every toggle. All rows
            // start unchecked, and ShowDialog later checks them from the setting.
            builder.
                SetMultiChoiceItems(GetEntries(), new bool[GetEntryValues().Length], this);
        }

        /// <summary>
        /// async void: the base method shows the dialog first, and the rows are checked after the
        /// delay, once this method resumes.
        /// </summary>
        protected override async void ShowDialog(Bundle state)
        {
            base.ShowDialog(state);

            var dialog = Dialog as AlertDialog;
            if (dialog != null)
            {
                // The short delay lets the list create its rows. Rows are checked by their adapter
                // position, so a row that is not on screen is checked too.
                await Task.Delay(250);
                var listView = dialog.ListView;
                var savedValue = Setting.GetSetting("filter_source_");
                if (string.IsNullOrEmpty(savedValue))
                {
                    // An empty or missing setting checks only the all-sources row.
                    listView.SetItemChecked(0, true);
                }
                else
                {
                    // Example: "USGS;GA" splits into USGS and GA. Each code is turned into its
                    // display name through Sources and checked on the row whose entry text
                    // matches. Codes not in Sources are skipped.
                    var selectedSources = savedValue.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                    for (var i = 0; i < selectedSources.Length; i++)
                    {
                        var source = selectedSources[i];
                        var sourceName = Sources.FirstOrDefault(x => x.Key == source.Trim()).Value;
                        if (!string.IsNullOrEmpty(sourceName))
                        {
                            for (int j = 0; j < dialog.ListView.Adapter.Count; j++)
                            {
                                var entry = GetEntries()[j];
                                if (entry != null)
                                {
                                    if (entry.Trim() == sourceName.Trim())
                                        listView.SetItemChecked(j, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue)
        {
            return true;
        }

        public bool OnPreferenceClick(Preference preference)
        {
            return true;
        }

        public void OnClick(IDialogInterface dialog, [GeneratedEnum] int which, bool isChecked)
        {
            var alertDialog = dialog as AlertDialog;
            if (alertDialog != null)
            {
                // Turning row 0 on clears all choices and then marks row 0 again. The loop also
                // unticks the row views that are on screen, which GetChildAt indexes by visible
                // position. Turning row 0 off leaves the other rows as they are, and toggling any
                // other row unchecks row 0.
                if (which == 0)
                {
                    if (isChecked)
                    {
                        alertDialog.ListView.ClearChoices();
                        for (int i = 1; i < alertDialog.ListView.Adapter.Count; i++)
                        {
                            var row = alertDialog.ListView.GetChildAt(i) as CheckedTextView;
                            if (row != null)
                            {
                                row.Checked = false;

                            }
                        }
                        (alertDialog.ListView.GetChildAt(0) as CheckedTextView).Checked = true;
                    }
                }
                else
                {
                    alertDialog.ListView.SetItemChecked(0, false);
                }
            }
            UpdateSummaryAndSetting(alertDialog);
        }

        /// <summary>
        /// Rebuilds both the stored value and the summary from the list's checked positions after
        /// each click.
        /// </summary>
        private void UpdateSummaryAndSetting(AlertDialog alertDialog)
        {
            var listView = alertDialog.ListView;
            var checkedItems = listView.CheckedItemPositions;

            // Nothing checked is stored as an empty string, the same as all sources. Unchecked rows
            // stay in the array as false.
            if (!Enumerable.Range(0, checkedItems.Size()).Any(checkedItems.ValueAt))
            {
                Summary = Application.Context.Resources.GetString(Resource.String.AllSources);
                Setting.SetSetting("filter_source_", string.Empty);
                return;
            }
            string settings = "";
            string summary = "";
            for (int i = 0; i < listView.Adapter.Count; i++)
            {
                if (checkedItems.Get(i))
                {
                    var entry = GetEntries()[i];
                    if (entry != null)
                    {
                        // Reverse lookup from display name to code. Row 0's all-sources name maps
                        // to the empty key and is skipped, so it adds nothing to either string.
                        var source = Sources.FirstOrDefault(x => x.Value == entry);
                        if (!string.IsNullOrEmpty(source.Key))
                        {
                            settings += source.Key + ";";
                            summary += source.Key + ", ";
                        }
                    }
                }
            }
            // Drops the trailing separators. Example: with USGS and GA checked the loop builds
            // "USGS;GA;" and "USGS, GA, ", which are stored as "USGS;GA" and shown as "USGS, GA".
            if (settings.Contains(";"))
            {
                settings = settings.Substring(0, settings.Length - 1);
            }
            if (summary.Contains(","))
            {
                summary = summary.Substring(0, summary.Length - 2);
            }
            Setting.SetSetting("filter_source_", settings);
            Summary = summary;
        }
    }
}
