// Stand-in for Android.Gms.Maps.SupportMapFragment (and MapsInitializer) of Google Play services (maps): a fragment whose
// view is the map's surface; GetMapAsync hands its GoogleMap to the callback on the UI thread.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Maps
{
    public partial class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>Map fragments resumed now, the last one on top (the map the device shows and gestures reach).</summary>
        internal static readonly List<SupportMapFragment> Resumed = new List<SupportMapFragment>();

        internal GoogleMap Map { get; } = new GoogleMap();

        internal MapSurfaceView Surface { get; private set; }

        public SupportMapFragment()
        {
        }

        public static SupportMapFragment NewInstance() => new SupportMapFragment();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            AndroidHost.Host.Post(() => callback.OnMapReady(Map));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Surface = new MapSurfaceView(inflater?.Context ?? Activity, this);
            return Surface;
        }

        public override void OnResume()
        {
            base.OnResume();
            lock (Resumed)
            {
                Resumed.Remove(this);
                Resumed.Add(this);
            }
        }

        public override void OnPause()
        {
            lock (Resumed)
                Resumed.Remove(this);
            base.OnPause();
        }
    }

    /// <summary>The map's view inside the fragment (Google draws the map into it; here it stays blank).</summary>
    internal sealed class MapSurfaceView : Android.Widget.FrameLayout
    {
        public MapSurfaceView(Context context, SupportMapFragment fragment) : base(context)
        {
            Fragment = fragment;
        }

        public SupportMapFragment Fragment { get; }
    }

    public static partial class MapsInitializer
    {
        public static int Initialize(Context context) => 0;
    }
}
