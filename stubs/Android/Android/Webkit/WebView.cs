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
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Title { get; private set; }
        /// <summary>The HTML given by LoadData / LoadDataWithBaseURL (null after a LoadUrl).</summary>
        internal string Html { get; private set; }
        internal string BaseUrl { get; private set; }
        WebViewClient client;
        WebChromeClient chromeClient;
        int history;

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chromeClient = client;

        public void LoadUrl(string url)
        {
            Url = url;
            Html = null;
            BaseUrl = null;
            history++;
            Loaded(url);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Html = data;
            Url = "data:" + mimeType;
            BaseUrl = null;
            Loaded(Url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
            BaseUrl = baseUrl;
            Url = baseUrl ?? "about:blank";
            Loaded(Url);
        }

        void Loaded(string url)
        {
            var c = client;
            Host.Post(() =>
            {
                c?.OnPageStarted(this, url, null);
                c?.OnPageFinished(this, url);
                chromeClient?.OnProgressChanged(this, 100);
            });
        }

        public bool CanGoBack() => history > 1;
        public void GoBack() { if (history > 1) history--; }
        public void Reload() { if (Url != null) Loaded(Url); }
        public void StopLoading() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool SupportZoom { get; private set; } = true;
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 15) AndroidHost WebView";
        public string DefaultTextEncodingName { get; set; } = "UTF-8";
        public void SetSupportZoom(bool support) => SupportZoom = support;
        public void SetRenderPriority(RenderPriority priority) { }

        public enum RenderPriority { Normal, High, Low }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        string Method { get; }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request?.Url?.ToString());
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }
}
