/*
 * Hosts the map options preference screen in the main layout's content frame. The fragment
 * inflates map_preferences and, when the download entry is present, makes a click on it open the
 * store details page for the package id in the URI and log the event. A shared-preference listener
 * is registered only while the fragment is resumed, and its change handler takes no action.
 */
using Android.App;
using Android.Preferences;
using Android.Content;
using Android.OS;
using Flurry.Analytics;
using Android.Runtime;
using Android.Net;
using OzQuake.Helpers;
using Android.Text;
using System;

namespace OzQuake
{
    [Activity(Label = "@string/title_map_options", ParentActivity = typeof(SettingsActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "OzQuake.SettingsActivity")]
    public class MapOptionsActivity : BaseActivity
    {
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.main;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // No reference to the fragment is kept, so activity results are not forwarded to it.
            FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, new MapOptionsFragment()).Commit();
        }

        public class MapOptionsFragment : PreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
        {
            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                Android.Util.Log.Info("args", "Arguments: " + Arguments);
                AddPreferencesFromResource(Resource.Xml.map_preferences);
                UpdateDownloadVolcanoes();
            }

            private void UpdateDownloadVolcanoes()
            {
                // Returns early when the map preferences do not contain the download entry.
                var preference = FindPreference("download_volcanoes");
                if (preference == null)
                {
                    return;
                }
                preference.PreferenceClick += DownloadVolcanoesClicked;
            }

            private void DownloadVolcanoesClicked(object sender, EventArgs e)
            {
                // The market: URI is passed to ActionView, so whichever installed app handles that
                // scheme opens the details page.
                Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=com.brilavan.volcanoes");
                Intent i = new Intent(Intent.ActionView, uri);
                StartActivity(i);
                FlurryAgent.LogEvent("Opened Google Play to download Volcanoes app");
            }

            public override void OnResume()
            {
                base.OnResume();
                // Registered only while resumed and removed in OnPause; changes reach
                // OnSharedPreferenceChanged, which does nothing.
                PreferenceManager.GetDefaultSharedPreferences(Application.Context).RegisterOnSharedPreferenceChangeListener(this);
            }

            public override void OnPause()
            {
                base.OnPause();
                PreferenceManager.GetDefaultSharedPreferences(Application.Context).UnregisterOnSharedPreferenceChangeListener(this);
            }

            public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
            {
            }
        }
    }
}
