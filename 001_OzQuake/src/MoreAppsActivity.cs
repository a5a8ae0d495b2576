/*
 * Lists related apps in a grid. OnCreate shows a loading overlay and fetches the app list on a
 * thread-pool thread. It then returns to the UI thread to either show an error or bind the grid,
 * and dismisses the overlay after either outcome. Tapping a grid item opens that app's URL and
 * logs an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using BrilaVan.Marketing;
using Flurry.Analytics;
using Java.Lang;
using com.brilavan.utils;
using Thread = System.Threading.Thread;
using Uri = Android.Net.Uri;
using OzQuake;

namespace OzQuake
{
	[Activity (Label = "@string/more_apps", ParentActivity = typeof(HomeView))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "com.brilavan.volcanoes.HomeView")]
    public class MoreAppsActivity : BaseActivity
	{
        /// <summary>
        /// Written by the background fetch and read later by the click handler. The handler is
        /// attached only after the list is assigned and non-empty.
        /// </summary>
        List<AppInfo> list;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.MoreApps;
            }
        }

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);

            AndHUD.Shared.Show(this, Resources.GetString(Resource.String.loading) + "...", -1, MaskType.Clear);

            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                list = SystemServiceHelper.GetMoreAppsRest("YOUR_MORE_APPS_ID").ToList();

                // Views may only be touched on the UI thread, so the result is handled inside
                // RunOnUiThread.
                RunOnUiThread(() =>
                {
                    if (list == null || list.Count == 0)
                    {
                        // The message box callback does nothing; after OK the screen simply stays
                        // empty.
                        MessageBoxHelper.Show(this, (result) =>
                        {
                        }, Resources.GetString(Resource.String.error_fetching_more_apps), "", MessageBoxButton.OK);
                    }
                    else
                    {
                        var gridView = FindViewById<GridView>(Resource.Id.gridview);
                        gridView.Adapter = new MoreAppsAdapter(this, list);
                        gridView.ItemClick += GridOnItemClick;
                    }

                    AndHUD.Shared.Dismiss(this);
                });
            });
		}

		void GridOnItemClick (object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
            // Looks up the position in this activity's own list because MoreAppsAdapter.GetItem
            // returns null.
            var intent = new Intent(Intent.ActionView, Uri.Parse(list[itemClickEventArgs.Position].Url));
			StartActivity(intent);

			FlurryAgent.LogEvent("Went to Google Play from More Apps screen");
		}

    }
}
