// Stand-in for Android.Gms.Maps.Model.Marker and MarkerOptions of Google Play services (maps).
namespace Android.Gms.Maps.Model
{
    public sealed partial class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;
        public bool IsVisible { get; private set; } = true;
        public bool IsDraggable { get; private set; }
        public float Alpha { get; private set; } = 1f;
        public float ZIndex { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
        public MarkerOptions Visible(bool visible) { IsVisible = visible; return this; }
        public MarkerOptions Draggable(bool draggable) { IsDraggable = draggable; return this; }
        public MarkerOptions SetAlpha(float alpha) { Alpha = alpha; return this; }
        public MarkerOptions InvokeZIndex(float zIndex) { ZIndex = zIndex; return this; }
    }

    public sealed partial class Marker : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal Marker(GoogleMap map, string id, MarkerOptions o)
        {
            this.map = map;
            Id = id;
            Position = o.Position;
            Title = o.Title;
            Snippet = o.Snippet;
            Icon = o.Icon;
            Visible = o.IsVisible;
            Alpha = o.Alpha;
            ZIndex = o.ZIndex;
            Draggable = o.IsDraggable;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public float Alpha { get; set; }
        public float ZIndex { get; set; }
        public bool Draggable { get; set; }
        public Java.Lang.Object Tag { get; set; }

        /// <summary>The icon shown (null: the default marker).</summary>
        public BitmapDescriptor Icon { get; private set; }

        internal bool Removed { get; private set; }

        bool visible;
        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                // A hidden marker's info window closes, as on Google Maps.
                if (!value && IsInfoWindowShown)
                    map.CloseInfoWindow(this);
            }
        }

        public bool IsInfoWindowShown => map.ShownInfoWindowMarker == this;

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        /// <summary>Asks the map's info-window adapter for the window's view and shows it (only one window at a time).</summary>
        public void ShowInfoWindow()
        {
            if (!Removed && Visible)
                map.OpenInfoWindow(this);
        }

        public void HideInfoWindow()
        {
            if (IsInfoWindowShown)
                map.CloseInfoWindow(this);
        }

        public void Remove()
        {
            if (Removed)
                return;
            HideInfoWindow();
            Removed = true;
            map.RemoveShape(this);
        }

        public override bool Equals(object obj) => obj is Marker m && m.Id == Id && m.map == map;
        public override int GetHashCode() => Id.GetHashCode();
    }
}
