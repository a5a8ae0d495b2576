// Stand-in for Android.Webkit of Mono.Android: a WebView that records what it is given to load (no page is fetched or
// rendered), its settings and its clients.
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Webkit
{
    public partial class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        /// <summary>The HTML given by LoadData or LoadDataWithBaseURL (null after a LoadUrl).</summary>
        internal string Html { get; private set; }
        WebViewClient client;

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            Url = url;
            Html = null;
            Loaded(url);
        }

        /// <summary>As on Android, the data is a data URL's content: base64 when the encoding says so, else URL-encoded
        /// text that a '#' ends.</summary>
        public void LoadData(string data, string mimeType, string encoding)
        {
            Html = encoding == "base64" ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)) : Uri.UnescapeDataString(data.Split('#')[0]);
            Url = "data:" + mimeType;
            Loaded(Url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
            Url = baseUrl ?? "data:" + mimeType;
            Loaded(Url);
        }

        void Loaded(string url)
        {
            var c = client;
            Host.Post(() =>
            {
                c?.OnPageStarted(this, url, null);
                c?.OnPageFinished(this, url);
            });
        }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool SupportZoom { get; private set; } = true;
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
