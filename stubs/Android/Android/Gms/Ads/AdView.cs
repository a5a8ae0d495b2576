// Stand-in for Android.Gms.Ads (AdView, AdRequest, AdSize) of Google Play services (ads): no ad network is reached; a
// loaded ad view shows a placeholder that the screen dump prints.
using System;
using Android.Content;

namespace Android.Gms.Ads
{
    public sealed partial class AdSize : Java.Lang.Object
    {
        readonly string name;

        AdSize(string name)
        {
            this.name = name;
        }

        public static readonly AdSize SmartBanner = new AdSize("SMART_BANNER");

        public override string ToString() => name;
    }

    public sealed partial class AdRequest : Java.Lang.Object
    {
        AdRequest()
        {
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public partial class AdView : Android.Widget.FrameLayout
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        /// <summary>True once an ad request has been answered (the placeholder is then shown).</summary>
        internal bool IsLoaded { get; private set; }
        internal bool IsPaused { get; private set; }

        public void LoadAd(AdRequest request)
        {
            if (AdSize == null || string.IsNullOrEmpty(AdUnitId))
                throw new InvalidOperationException("The ad size and ad unit ID must be set before loadAd is called.");
            AndroidHost.Host.Post(() => IsLoaded = true);
        }

        public void Pause() => IsPaused = true;
        public void Resume() => IsPaused = false;

        /// <summary>The screen dump shows the placeholder of a loaded ad.</summary>
        public override string DescribeForScreen() => IsLoaded ? "[ad placeholder " + AdSize + ", unit " + AdUnitId + "]" : null;
    }
}
