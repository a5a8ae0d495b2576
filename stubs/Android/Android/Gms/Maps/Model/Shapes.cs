// Stand-in for Android.Gms.Maps.Model.Circle, CircleOptions, Polyline and PolylineOptions of Google Play services (maps).
using System.Collections.Generic;

namespace Android.Gms.Maps.Model
{
    public sealed partial class CircleOptions : Java.Lang.Object
    {
        internal LatLng Center { get; private set; }
        internal double Radius { get; private set; }
        internal int StrokeColor { get; private set; } = unchecked((int)0xFF000000);
        internal float StrokeWidth { get; private set; } = 10;
        internal int FillColor { get; private set; }

        public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
        public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
        public CircleOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
        public CircleOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
        public CircleOptions InvokeFillColor(int color) { FillColor = color; return this; }
    }

    public sealed partial class Circle : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal Circle(GoogleMap map, string id, CircleOptions o)
        {
            this.map = map;
            Id = id;
            Center = o.Center;
            Radius = o.Radius;
            StrokeColor = o.StrokeColor;
            StrokeWidth = o.StrokeWidth;
            FillColor = o.FillColor;
        }

        public string Id { get; }
        public LatLng Center { get; set; }
        /// <summary>Metres.</summary>
        public double Radius { get; set; }
        public int StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public int FillColor { get; set; }
        public bool Visible { get; set; } = true;

        public void Remove() => map.RemoveShape(this);
    }

    public sealed partial class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        internal int Color { get; private set; } = unchecked((int)0xFF000000);
        internal float Width { get; private set; } = 10;

        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions InvokeWidth(float width) { Width = width; return this; }
    }

    public sealed partial class Polyline : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal Polyline(GoogleMap map, string id, PolylineOptions o)
        {
            this.map = map;
            Id = id;
            Points = new List<LatLng>(o.Points);
            Color = o.Color;
            Width = o.Width;
        }

        public string Id { get; }
        /// <summary>
        /// The getter hands out the stored list and the setter keeps the caller's list, so later
        /// edits to either reach this polyline; Google's polyline gives and takes copies.
        /// </summary>
        public IList<LatLng> Points { get; set; }
        public int Color { get; set; }
        public float Width { get; set; }
        public bool Visible { get; set; } = true;

        public void Remove() => map.RemoveShape(this);
    }
}
