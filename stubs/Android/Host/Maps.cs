// Part of the stand-in Android host: the device's map gestures (long-press, marker tap, my-location button, taps inside
// the shown info window) and the map's part of the screen dump.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public static partial class Host
    {
        static int infoWindowTaps;

        /// <summary>The map on screen: the last resumed map fragment whose view is shown.</summary>
        internal static SupportMapFragment ShownMapFragment()
        {
            lock (SupportMapFragment.Resumed)
            {
                for (int i = SupportMapFragment.Resumed.Count - 1; i >= 0; i--)
                {
                    var f = SupportMapFragment.Resumed[i];
                    if (f.Surface != null && f.Surface.IsShown)
                        return f;
                }
            }
            return null;
        }

        static GoogleMap ShownMapOrSay()
        {
            var f = ShownMapFragment();
            if (f == null)
                Print("no map on the screen");
            return f?.Map;
        }

        /// <summary>`longpress LAT LON`: a long press on the map at that place.</summary>
        public static void LongPress(double lat, double lon)
        {
            RunOnUi(() => ShownMapOrSay()?.LongClickMap(new LatLng(lat, lon)));
        }

        /// <summary>`marker TITLE`: a tap on the visible marker with that title (exact, else the first that starts with it).</summary>
        public static void TapMarker(string title)
        {
            RunOnUi(() =>
            {
                var map = ShownMapOrSay();
                if (map == null)
                    return;
                var visible = map.Markers.Where(m => m.Visible).ToList();
                var marker = visible.FirstOrDefault(m => m.Title == title)
                    ?? visible.FirstOrDefault(m => m.Title != null && m.Title.StartsWith(title, StringComparison.OrdinalIgnoreCase));
                if (marker == null)
                {
                    Print("no marker titled \"" + title + "\" on the map");
                    return;
                }
                map.ClickMarker(marker);
            });
        }

        /// <summary>`mylocation`: the map's my-location button (shown only while the my-location layer is on).</summary>
        public static void MyLocationButton()
        {
            RunOnUi(() =>
            {
                var map = ShownMapOrSay();
                if (map != null && !map.ClickMyLocationButton())
                    Print("the map shows no my-location button");
            });
        }

        /// <summary>`tap ID` for a view of the shown info window: the tap lands at the view's centre on the screen and goes
        /// through the touch path of the map's ancestors (the app's MapWrapperLayout routes it). False when no shown
        /// info window holds a view with that id.</summary>
        public static bool TapInfoWindow(int viewId)
        {
            return RunOnUi(() =>
            {
                var fragment = ShownMapFragment();
                var map = fragment?.Map;
                var window = map?.ShownInfoWindow;
                var view = window?.FindViewById(viewId);
                if (view == null || !IsShownIn(view, window))
                    return false;
                var rect = map.InfoWindowScreenRect();
                float x = view.Width / 2f, y = view.Height / 2f;
                for (View v = view; v != null && v != window; v = v.Parent as View)
                {
                    x += v.GetX();
                    y += v.GetY();
                }
                // A finger never hits the same pixel twice: successive taps move by a pixel.
                x += (infoWindowTaps++ % 3) - 1;
                float screenX = rect.Left + x, screenY = rect.Top + y;

                var target = TouchInterceptor(fragment.Surface);
                var at = new int[2];
                target.GetLocationOnScreen(at);
                long now = Environment.TickCount64;
                foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                {
                    var ev = MotionEvent.Obtain(now, Environment.TickCount64, action, screenX, screenY, MetaKeyStates.None);
                    ev.OffsetLocation(-at[0], -at[1]);
                    target.DispatchTouchEvent(ev);
                    ev.Recycle();
                }
                return true;
            });
        }

        static bool IsShownIn(View view, View root)
        {
            for (View v = view; v != null; v = v.Parent as View)
            {
                if (v.Visibility != ViewStates.Visible)
                    return false;
                if (v == root)
                    return true;
            }
            return false;
        }

        /// <summary>The nearest ancestor of the map's view whose class (the app's) takes over touch dispatch, else the
        /// window's root; touches reach the map through it.</summary>
        static View TouchInterceptor(View mapView)
        {
            var stubs = typeof(View).Assembly;
            for (var p = mapView.Parent as View; p != null; p = p.Parent as View)
            {
                var m = p.GetType().GetMethod(nameof(View.DispatchTouchEvent), new[] { typeof(MotionEvent) });
                if (m != null && m.DeclaringType.Assembly != stubs)
                    return p;
            }
            return mapView.RootView;
        }

        static string Num(double v) => v.ToString("0.#####", CultureInfo.InvariantCulture);

        static string MapTypeName(int type)
        {
            switch (type)
            {
                case GoogleMap.MapTypeNormal: return "normal";
                case GoogleMap.MapTypeSatellite: return "satellite";
                case GoogleMap.MapTypeHybrid: return "hybrid";
                default: return type.ToString(CultureInfo.InvariantCulture);
            }
        }

        static string Color(int argb) => "#" + ((uint)argb).ToString("X8");

        static string OneLine(string s) => s?.Replace("\r", "").Replace("\n", " | ");

        /// <summary>The map on screen: camera, type, markers, circles, polylines and the shown info window.</summary>
        internal static string MapScreen()
        {
            return RunOnUi(() =>
            {
                var map = ShownMapFragment()?.Map;
                if (map == null)
                    return null;
                var sb = new StringBuilder();
                var cam = map.CameraPosition;
                sb.AppendLine("map: camera " + Num(cam.Target.Latitude) + "," + Num(cam.Target.Longitude) + " zoom " + Num(cam.Zoom) +
                    ", type " + MapTypeName(map.MapType) + (map.MyLocationEnabled ? ", my-location on" : ""));
                var markers = map.Markers.ToList();
                foreach (var m in markers.Where(m => m.Visible))
                    sb.AppendLine("  marker \"" + OneLine(m.Title) + "\" snippet \"" + OneLine(m.Snippet) + "\" at " + Num(m.Position.Latitude) + "," +
                        Num(m.Position.Longitude) + " icon " + (m.Icon?.Description ?? "default marker"));
                int hidden = markers.Count(m => !m.Visible);
                if (hidden > 0)
                    sb.AppendLine("  hidden markers: " + hidden);
                foreach (var c in map.Circles.Where(c => c.Visible))
                    sb.AppendLine("  circle at " + Num(c.Center.Latitude) + "," + Num(c.Center.Longitude) + " radius " + Num(c.Radius) + " m, stroke " +
                        Color(c.StrokeColor) + ", fill " + Color(c.FillColor));
                var lines = map.Polylines.Where(p => p.Visible).ToList();
                if (lines.Count > 0)
                    sb.AppendLine("  polylines: " + lines.Count + " (" + string.Join(", ", lines.GroupBy(p => p.Color).OrderBy(g => (uint)g.Key)
                        .Select(g => Color(g.Key) + " x" + g.Count())) + ")");
                var shown = map.ShownInfoWindowMarker;
                if (shown != null)
                {
                    sb.AppendLine("  info window of \"" + OneLine(shown.Title) + "\":");
                    if (map.ShownInfoWindow == null)
                    {
                        sb.AppendLine("    " + OneLine(shown.Title));
                        if (!string.IsNullOrEmpty(shown.Snippet))
                            sb.AppendLine("    " + OneLine(shown.Snippet));
                    }
                    else
                        DescribeWindow(map.ShownInfoWindow, sb);
                }
                return sb.ToString().TrimEnd('\r', '\n');
            });
        }

        /// <summary>Each visible view of the info window with an id: its text, or its image.</summary>
        static void DescribeWindow(View v, StringBuilder sb)
        {
            if (v.Visibility != ViewStates.Visible)
                return;
            if (v.Id != View.NoId)
            {
                sb.AppendLine("    " + IdName(v.Id) + ": " + OneLine(Describe(v) ?? (v is ImageView ? "(no image)" : v.GetType().Name)));
            }
            if (v is ViewGroup g)
                for (int k = 0; k < g.ChildCount; k++)
                    DescribeWindow(g.GetChildAt(k), sb);
        }
    }
}
