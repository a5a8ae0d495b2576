// Stand-in for Android.Gms.Maps.Model.Marker and MarkerOptions of Google Play services (maps).
namespace Android.Gms.Maps.Model
{
    public sealed partial class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }
        internal string Title { get; private set; }
        internal string Snippet { get; private set; }
        internal BitmapDescriptor Icon { get; private set; }
        internal float AnchorU { get; private set; } = 0.5f;
        internal float AnchorV { get; private set; } = 1f;
        internal bool IsVisible { get; private set; } = true;

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
    }

    public sealed partial class Marker : Java.Lang.Object
    {
        readonly GoogleMap map;
        bool visible;

        internal Marker(GoogleMap map, string id, MarkerOptions o)
        {
            this.map = map;
            Id = id;
            Position = o.Position;
            Title = o.Title;
            Snippet = o.Snippet;
            Icon = o.Icon;
            // The options' anchor is not copied, so the info window is placed from the position
            // alone; Google's marker keeps its anchor and uses it.
            visible = o.IsVisible;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }

        /// <summary>The icon shown (null: the default marker).</summary>
        internal BitmapDescriptor Icon { get; private set; }

        internal bool Removed { get; private set; }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                // A hidden marker's info window closes, as on Google Maps.
                if (!value)
                    HideInfoWindow();
            }
        }

        public bool IsInfoWindowShown => map.ShownInfoWindowMarker == this;

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        /// <summary>Asks the map's info-window adapter for the window's view and shows it (one window at a time).</summary>
        public void ShowInfoWindow()
        {
            if (!Removed && Visible)
                map.OpenInfoWindow(this);
        }

        public void HideInfoWindow()
        {
            if (IsInfoWindowShown)
                map.CloseInfoWindow();
        }

        public void Remove()
        {
            if (Removed)
                return;
            HideInfoWindow();
            Removed = true;
            map.RemoveShape(this);
        }
    }
}
