using Android.App;
using Android.Content;
using Android.Webkit;
using Uri = Android.Net.Uri;

namespace com.brilavan.utils
{
    /// <summary>
    /// Keeps web links inside the web view; other schemes (mailto:, market:, tel:...) open in the app
    /// that handles them.
    /// </summary>
    public class AwesomeWebClient : WebViewClient
    {
        readonly Activity _activity;

        public AwesomeWebClient(Activity activity)
        {
            _activity = activity;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                return false;

            _activity.StartActivity(new Intent(Intent.ActionView, Uri.Parse(url)));
            return true;
        }
    }
}
