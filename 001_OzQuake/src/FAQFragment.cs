/*
 * Shows a localized FAQ page in a WebView. OnCreateView inflates the layout and sets the WebView
 * up for software rendering, JavaScript, zoom and scroll bars, with AwesomeWebClient handling
 * navigation. It then loads the address from GetFaqPageUrl. That method takes the device's
 * language code and falls back to English when no translation is listed for it.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.Fragment.App;
using com.brilavan.utils;

namespace OzQuake
{
    public class FAQFragment : Fragment
    {
        /// <summary>
        /// Language codes that have a translated FAQ page; English is the fallback and is not in
        /// this list.
        /// </summary>
        readonly List<string> supportedLanguages;

        public FAQFragment()
        {
            supportedLanguages = new List<string> { "de", "es", "fr", "it", "ja", "ru", "pt" };
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Activity.Title = Resources.GetString(Resource.String.faq);
            HasOptionsMenu = true;
            var view = inflater.Inflate(Resource.Layout.fragment_faq, null);
            var webView = view.FindViewById<WebView>(Resource.Id.webView);
            webView.SetLayerType(LayerType.Software, null);
            webView.SetWebViewClient(new AwesomeWebClient(Activity));
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetSupportZoom(true);
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.LoadWithOverviewMode = true;
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = true;
            webView.VerticalScrollBarEnabled = true;
            webView.HorizontalScrollBarEnabled = true;

            var url = GetFaqPageUrl();
            if (!string.IsNullOrEmpty(url))
            {
                webView.LoadUrl(url);
            }

            return view;
        }

        string GetFaqPageUrl()
        {
            var language = ISOLanguageHelper.GetCurrentLanguage();
            // Example: a device reporting "nl" is not listed, so the English page is loaded; a
            // device reporting "fr" loads the French page.
            if (!supportedLanguages.Contains(language))
            {
                language = "en";
            }
            return string.Format("http://faq.example/faq/oz-quake-faq-{0}.html", language);
        }
    }
}
