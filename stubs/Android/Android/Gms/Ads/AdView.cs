// Stand-in for Android.Gms.Ads (AdView, AdRequest, AdSize, AdListener, MobileAds) of Google Play services (ads): no ad
// network is reached; a loaded ad view shows a placeholder that the screen dump prints.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Ads
{
    public sealed partial class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) : this(width, height, width + "x" + height)
        {
        }

        AdSize(int width, int height, string name)
        {
            Width = width;
            Height = height;
            Name = name;
        }

        public int Width { get; }
        public int Height { get; }
        internal string Name { get; }

        public static readonly AdSize Banner = new AdSize(320, 50, "BANNER");
        public static readonly AdSize LargeBanner = new AdSize(320, 100, "LARGE_BANNER");
        public static readonly AdSize MediumRectangle = new AdSize(300, 250, "MEDIUM_RECTANGLE");
        public static readonly AdSize FullBanner = new AdSize(468, 60, "FULL_BANNER");
        public static readonly AdSize Leaderboard = new AdSize(728, 90, "LEADERBOARD");
        public static readonly AdSize SmartBanner = new AdSize(-1, -2, "SMART_BANNER");

        public override string ToString() => Name;
    }

    public sealed partial class AdRequest : Java.Lang.Object
    {
        AdRequest(IList<string> keywords)
        {
            Keywords = keywords;
        }

        public IList<string> Keywords { get; }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly List<string> keywords = new List<string>();

            public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest(keywords);
        }
    }

    public partial class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdClicked() { }
        public virtual void OnAdImpression() { }
    }

    public partial class AdView : Android.Widget.FrameLayout
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }

        /// <summary>True once an ad request has been answered (the placeholder is then shown) and until Destroy.</summary>
        public bool IsLoaded { get; private set; }
        public bool IsPaused { get; private set; }

        public void LoadAd(AdRequest request)
        {
            if (AdSize == null || string.IsNullOrEmpty(AdUnitId))
                throw new InvalidOperationException("The ad size and ad unit ID must be set before loadAd is called.");
            AndroidHost.Host.Post(() =>
            {
                IsLoaded = true;
                AdListener?.OnAdLoaded();
            });
        }

        public void Pause() => IsPaused = true;
        public void Resume() => IsPaused = false;

        public void Destroy()
        {
            IsLoaded = false;
        }

        internal string Placeholder => "[ad placeholder " + AdSize + ", unit " + AdUnitId + "]";

        /// <summary>The screen dump shows the placeholder of a loaded ad.</summary>
        public override string DescribeForScreen() => IsLoaded ? Placeholder : null;
    }

    public static partial class MobileAds
    {
        public static bool Initialized { get; private set; }

        public static void Initialize(Context context) => Initialized = true;

        public static void Initialize(Context context, string applicationCode) => Initialized = true;
    }
}
