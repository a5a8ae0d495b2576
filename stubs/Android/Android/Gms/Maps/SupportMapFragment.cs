// Stand-in for Android.Gms.Maps.SupportMapFragment of Google Play services (maps): a fragment whose
// view is the map's surface; GetMapAsync hands its GoogleMap to the callback on the UI thread.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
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

        /// <summary>A tap that reaches the map: on the shown info window, on a marker (within 24 dp of its point), else on
        /// the map itself.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if ((e.Action & MotionEventActions.Mask) != MotionEventActions.Up)
                return true;
            var map = Fragment.Map;
            var projection = map.Projection;
            int x = (int)e.RawX, y = (int)e.RawY;
            var window = map.InfoWindowScreenRect();
            if (window != null && x >= window.Left && x < window.Right && y >= window.Top && y < window.Bottom)
            {
                map.ClickInfoWindow(map.ShownInfoWindowMarker);
                return true;
            }
            float reach = 24 * projection.Density;
            Marker hit = null;
            double best = double.MaxValue;
            foreach (var m in map.Markers)
            {
                if (!m.Visible)
                    continue;
                var p = projection.ToScreenLocation(m.Position);
                double d = System.Math.Sqrt((p.X - x) * (double)(p.X - x) + (p.Y - y) * (double)(p.Y - y));
                if (d <= reach && d < best)
                {
                    best = d;
                    hit = m;
                }
            }
            if (hit != null)
                map.ClickMarker(hit);
            else
                map.ClickMap(projection.FromScreenLocation(new Android.Graphics.Point(x, y)));
            return true;
        }
    }
}
