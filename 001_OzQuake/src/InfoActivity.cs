/*
 * Shows either a web page or an HTML string inside a WebView, controlled by the Intent extras
 * "Url", "Html" and "HideLocateButton". OnCreate reads the extras before InitWebView, which loads
 * whichever of the two is non-empty. It then sets the title and starts ads unless the ad-free item
 * was bought. The menu's browser item appears only for a URL page whose caller did not ask to hide
 * it, and it opens that same URL outside the app.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Flurry.Analytics;
using Java.Lang;
using com.brilavan.utils;
using Uri = Android.Net.Uri;



namespace OzQuake
{
    [Activity(Label = "@string/info", ParentActivity = typeof(HomeView))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "OzQuake.HomeView")]
    public class InfoActivity : BaseActivity
    {
        bool hideLocateButton;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.WebView;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Missing extras become empty strings, so later checks only need IsNullOrEmpty.
            Url = Intent.GetStringExtra("Url") ?? string.Empty;
            Html = Intent.GetStringExtra("Html") ?? string.Empty;
            hideLocateButton = Intent.GetBooleanExtra("HideLocateButton", false);

            InitWebView();

            SupportActionBar.Title = Title;

            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                AdMobHelper.StartAdMob(FindViewById<LinearLayout>(Resource.Id.mainLayout), this);
            }
        }

        void InitWebView()
        {
            var webView = FindViewById<WebView>(Resource.Id.webView);
            webView.SetLayerType(LayerType.Software, null);
            webView.SetWebViewClient(new AwesomeWebClient(this));
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetSupportZoom(true);
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.LoadWithOverviewMode = true;

            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = true;
            webView.VerticalScrollBarEnabled = true;
            webView.HorizontalScrollBarEnabled = true;

            // If both Url and Html are supplied, both load calls run, with the URL first and the
            // HTML second.
            if (!string.IsNullOrEmpty(Url))
            {
                webView.Settings.UseWideViewPort = true;
                webView.LoadUrl(Url);
            }

            if (!string.IsNullOrEmpty(Html))
            {
                // The HTML is given as it is, not as data-URL content, so a '#' or '%' in it stays text.
                webView.LoadDataWithBaseURL(null, Html, "text/html", "UTF-8", null);
            }
        }

        public static QuakeInfo SelectedVolcano { get; set; }

        void BrowserButtonClick()
        {
            var intent = new Intent(Intent.ActionView, Uri.Parse(Url));
            StartActivity(intent);

            FlurryAgent.LogEvent("Opened web browser");
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflation is skipped for HTML-only pages because there is no address to pass to a
            // browser. Returning true still lets the menu show.
            if (!hideLocateButton && !string.IsNullOrEmpty(Url))
            {
                MenuInflater.Inflate(Resource.Menu.WebViewMenu, menu);
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_browser)
            {
                // Checks Url again so that pressing the item never parses an empty address.
                if (!string.IsNullOrEmpty(Url))
                {
                    BrowserButtonClick();
                }
                // Returning true marks the event as handled, so the base class does not process
                // the item again.
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        string Url { get; set; }

        string Html { get; set; }

    }
}
