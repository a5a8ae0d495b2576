/*
 * Shows official tsunami warning pages for the USA, Australia or Japan in an embedded WebView, and
 * reloads it whenever a different radio button is picked. The Url property is the state the
 * methods share. OnCreateView sets it to the USA page and SelectedChanged changes it. The menu
 * setup, the browser action and LoadUrl all read it. Ads are added under the page unless the
 * ad-free item has been bought.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using com.brilavan.utils;
using Flurry.Analytics;
using Uri = Android.Net.Uri;

namespace OzQuake
{
    public class TsunamiFragment : Fragment
    {
        private const string UsaUrl = "https://tsunami.gov/";
        private const string AustraliaUrl = "http://www.bom.gov.au/tsunami/";
        private const string JapanUrl = "https://www.jma.go.jp/bosai/map.html";

        /// <summary>
        /// RetainInstance keeps this fragment instance when the hosting activity is re-created, but
        /// OnCreateView still runs again to build a new view.
        /// </summary>
        public TsunamiFragment()
        {
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Without this flag the host would not call OnCreateOptionsMenu or
            // OnOptionsItemSelected for this fragment.
            HasOptionsMenu = true;

            Activity.Title = Resources.GetString(Resource.String.Tsunami);

            var view = inflater.Inflate(Resource.Layout.TsunamiView, null);

            var radioGroup = (RadioGroup)view.FindViewById(Resource.Id.source_radio_group);
            if (radioGroup != null)
            {
                radioGroup.CheckedChange += SelectedChanged;
            }
            // Each call to OnCreateView starts on the USA page, so a region picked earlier is not
            // restored with the new view, even though the instance is retained.
            Url = UsaUrl;
            var webView = view.FindViewById<WebView>(Resource.Id.catalog_web_view);
            // Software layering turns off hardware acceleration for this WebView only.
            webView.SetLayerType(LayerType.Software, null);
            webView.SetWebViewClient(new AwesomeWebClient(Activity));
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetSupportZoom(true);
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.LoadWithOverviewMode = true;
            webView.ScrollBarStyle = (ScrollbarStyles.OutsideOverlay);
            webView.ScrollbarFadingEnabled = true;
            webView.VerticalScrollBarEnabled = true;
            webView.HorizontalScrollBarEnabled = true;
            webView.Settings.UseWideViewPort = true;
            webView.LoadUrl(Url);

            if (!SettingsActivity.IsAdFreeItemPurchased())
            {
                AdMobHelper.StartAdMob(view.FindViewById<LinearLayout>(Resource.Id.adViewLinearLayout), Activity);
            }

            return view;
        }

        /// <summary>
        /// Hands the current Url to whatever app handles a view intent for it, then logs the event.
        /// </summary>
        private void BrowserButtonClick()
        {
            var intent = new Intent(Intent.ActionView, Uri.Parse(Url));
            StartActivity(intent);
            FlurryAgent.LogEvent("Opened web browser");
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The browser item is only added when a page address exists; OnCreateView always
            // sets Url, so in practice it is always shown.
            if (!string.IsNullOrEmpty(Url))
            {
                inflater.Inflate(Resource.Menu.web_menu, menu);
            }
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_browser)
            {
                BrowserButtonClick();
                return true;
            }
            // Menu items other than the browser action fall through to the base handling.
            return base.OnOptionsItemSelected(item);
        }

        private void SelectedChanged(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // A checked id that matches no case leaves Url unchanged, and the page is still
            // reloaded below.
            switch (e.CheckedId)
            {
                case Resource.Id.australia_radio_button:
                    Url = AustraliaUrl;
                    break;
                case Resource.Id.japan_radio_button:
                    Url = JapanUrl;
                    break;
                case Resource.Id.usa_radio_button:
                    Url = UsaUrl;
                    break;
            }

            LoadUrl();
        }
        
        private void LoadUrl()
        {
            if (!string.IsNullOrEmpty(Url))
            {
                // The WebView is looked up through the activity rather than the inflated view, so
                // it is only found once the fragment's view is attached to the activity.
                Activity.FindViewById<WebView>(Resource.Id.catalog_web_view).LoadUrl(Url);
            }
        }

        public string Url { get; set; }
    }
}
