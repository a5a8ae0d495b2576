using Android.App;
using Android.Gms.Ads;
using Android.Widget;

namespace com.brilavan.utils
{
    /// <summary>
    /// Banner ads. Pause and Resume act on the banner started last.
    /// </summary>
    public static class AdMobHelper
    {
        const string AdUnitId = "YOUR_ADMOB_BANNER_ID";
        static AdView _adView;

        /// <summary>
        /// Adds a banner to the layout and loads an ad, unless the layout is missing. Callers start it only while
        /// the ad-free item is not bought.
        /// </summary>
        public static void StartAdMob(LinearLayout layout, Activity activity)
        {
            if (layout == null || activity == null)
                return;

            var adView = new AdView(activity) { AdSize = AdSize.SmartBanner, AdUnitId = AdUnitId };
            layout.AddView(adView);
            adView.LoadAd(new AdRequest.Builder().Build());
            _adView = adView;
        }

        public static void Pause()
        {
            _adView?.Pause();
        }

        public static void Resume()
        {
            _adView?.Resume();
        }
    }
}
