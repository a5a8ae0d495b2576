// Stand-in for Android.Gms.Maps.GoogleMap of Google Play services (maps): holds markers, circles, polylines, the camera,
// map type and my-location state, shows one info window at a time (asking the info-window adapter for its view) and
// raises the map's events. Nothing is rendered; AndroidHost.Host (Host/Maps.cs) prints it and plays the gestures.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.Views;

namespace Android.Gms.Maps
{
    public sealed partial class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeHybrid = 4;

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        public interface IOnMapClickListener
        {
            void OnMapClick(LatLng point);
        }

        public interface ISnapshotReadyCallback
        {
            void OnSnapshotReady(Bitmap snapshot);
        }

        public partial class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public partial class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public partial class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point)
            {
                Point = point;
            }

            public LatLng Point { get; }
        }

        public partial class MapLongClickEventArgs : EventArgs
        {
            public MapLongClickEventArgs(LatLng point)
            {
                Point = point;
            }

            public LatLng Point { get; }
        }

        public partial class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position)
            {
                Position = position;
            }

            public CameraPosition Position { get; }
        }

        public partial class MyLocationButtonClickEventArgs : EventArgs
        {
            public MyLocationButtonClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        /// <summary>The info window's centre is drawn this far (dp) above the marker's anchor point: one marker height.</summary>
        internal const float InfoWindowRaiseDp = 39;

        readonly List<Java.Lang.Object> shapes = new List<Java.Lang.Object>();
        int nextMarker, nextCircle, nextPolyline;
        IInfoWindowAdapter infoWindowAdapter;
        IOnMapClickListener mapClickListener;
        int cameraNotices;

        internal GoogleMap()
        {
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MapLongClickEventArgs> MapLongClick;
        public event EventHandler<CameraChangeEventArgs> CameraChange;
        public event EventHandler CameraIdle;
        public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;

        const float MinZoomLevel = 2f;
        const float MaxZoomLevel = 21f;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), MinZoomLevel);
        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>The device's location fix, when the my-location layer is on.</summary>
        public Location MyLocation => MyLocationEnabled ? LocationManager.DeviceFix() : null;

        public Projection Projection => new Projection(CameraPosition);

        internal Marker ShownInfoWindowMarker { get; private set; }

        /// <summary>The view the info-window adapter gave for the shown window (null: the default window of title and snippet).</summary>
        internal View ShownInfoWindow { get; private set; }

        internal IEnumerable<Marker> Markers => shapes.OfType<Marker>();
        internal IEnumerable<Circle> Circles => shapes.OfType<Circle>();
        internal IEnumerable<Polyline> Polylines => shapes.OfType<Polyline>();

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + nextMarker++, options);
            shapes.Add(marker);
            return marker;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(this, "c" + nextCircle++, options);
            shapes.Add(circle);
            return circle;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, "pl" + nextPolyline++, options);
            shapes.Add(polyline);
            return polyline;
        }

        internal void RemoveShape(Java.Lang.Object shape) => shapes.Remove(shape);

        public void MoveCamera(CameraUpdate update) => SetCamera(update.Apply(CameraPosition));

        /// <summary>No animation is played: the camera gets there at once.</summary>
        public void AnimateCamera(CameraUpdate update) => SetCamera(update.Apply(CameraPosition));

        void SetCamera(CameraPosition position)
        {
            float zoom = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, position.Zoom));
            var target = position.Target ?? CameraPosition.Target;
            CameraPosition = new CameraPosition(new LatLng(target.Latitude, target.Longitude), zoom);
            // As on Google Maps, the camera listeners hear of the move after it, on the UI thread; moves in one turn
            // give one notice.
            if (cameraNotices++ == 0)
            {
                AndroidHost.Host.Post(() =>
                {
                    cameraNotices = 0;
                    CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
                    CameraIdle?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;
        public void SetOnMapClickListener(IOnMapClickListener listener) => mapClickListener = listener;

        /// <summary>A bitmap of the map's screen, handed over on the UI thread.</summary>
        public void Snapshot(ISnapshotReadyCallback callback)
        {
            var bitmap = new Bitmap(Projection.ScreenWidth, Projection.ScreenHeight, Bitmap.Config.Argb8888, false, "map snapshot");
            AndroidHost.Host.Post(() => callback.OnSnapshotReady(bitmap));
        }

        internal void OpenInfoWindow(Marker marker)
        {
            View view = infoWindowAdapter?.GetInfoWindow(marker);
            if (view == null)
                view = infoWindowAdapter?.GetInfoContents(marker);
            if (view == null && marker.Title == null)
                return;
            if (view != null)
            {
                // The window is sized by its own content (wrap content), as Google's renderer measures it, and laid out
                // on its own (it is not part of the activity's view tree).
                if (view.LayoutParameters == null)
                    view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                var projection = Projection;
                AndroidHost.Host.LayoutView(view, projection.ScreenWidth, projection.ScreenHeight);
            }
            ShownInfoWindowMarker = marker;
            ShownInfoWindow = view;
        }

        internal void CloseInfoWindow()
        {
            ShownInfoWindowMarker = null;
            ShownInfoWindow = null;
        }

        /// <summary>Screen rectangle of the shown window: centred on the marker's point, raised by one marker height.</summary>
        internal Rect InfoWindowScreenRect()
        {
            if (ShownInfoWindowMarker == null || ShownInfoWindow == null)
                return null;
            var projection = Projection;
            var p = projection.ToScreenLocation(ShownInfoWindowMarker.Position);
            int w = ShownInfoWindow.Width, h = ShownInfoWindow.Height;
            int raise = (int)(InfoWindowRaiseDp * projection.Density + 0.5f);
            int left = p.X - w / 2, top = p.Y - h / 2 - raise;
            return new Rect(left, top, left + w, top + h);
        }

        // Gestures (AndroidHost.Host, on the UI thread).

        /// <summary>A tap on the marker: the click listeners first; unless they handle it, the camera centres on it and
        /// its info window opens.</summary>
        internal void ClickMarker(Marker marker)
        {
            bool handled = false;
            if (MarkerClick != null)
            {
                var e = new MarkerClickEventArgs(true, marker);
                MarkerClick(this, e);
                handled |= e.Handled;
            }
            if (handled)
                return;
            AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
            marker.ShowInfoWindow();
        }

        internal void ClickMap(LatLng point)
        {
            ShownInfoWindowMarker = null;
            ShownInfoWindow = null;
            mapClickListener?.OnMapClick(point);
            MapClick?.Invoke(this, new MapClickEventArgs(point));
        }

        internal void LongClickMap(LatLng point)
        {
            MapLongClick?.Invoke(this, new MapLongClickEventArgs(point));
        }

        internal void ClickInfoWindow(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));

        /// <summary>The my-location button: the listeners first; unless they handle it, the camera goes to the fix.</summary>
        internal bool ClickMyLocationButton()
        {
            if (!MyLocationEnabled || !UiSettings.MyLocationButtonEnabled)
                return false;
            bool handled = false;
            if (MyLocationButtonClick != null)
            {
                var e = new MyLocationButtonClickEventArgs(true);
                MyLocationButtonClick(this, e);
                handled = e.Handled;
            }
            var fix = MyLocation;
            if (!handled && fix != null)
                AnimateCamera(CameraUpdateFactory.NewLatLng(new LatLng(fix.Latitude, fix.Longitude)));
            return true;
        }
    }

    public sealed partial class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }
}
