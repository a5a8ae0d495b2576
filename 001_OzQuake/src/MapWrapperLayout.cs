using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace OzQuake
{
    /// <summary>
    /// Routes taps on a map info window to the inflated view, since the map renders info windows as
    /// static images that ignore touches.
    /// </summary>
    public class MapWrapperLayout : LinearLayout
    {
        /// <summary>
        /// Static, so other classes such as OnMapClickListener can clear the shown marker without
        /// holding a reference to this layout.
        /// </summary>
        public static GoogleMap map;
        private int bottomOffsetPixels;
        public static Marker Marker;

        View infoWindow;

        public MapWrapperLayout(Context context) : base(context) { }
        public MapWrapperLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MapWrapperLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        /**
     * Must be called before we can route the touch events
     */
        public void Init(GoogleMap _map, int bottomOffsetPixels)
        {
            map = _map;
            this.bottomOffsetPixels = bottomOffsetPixels;
        }

        public void SetMarkerWithInfoWindow(Marker _marker, View infoWindow)
        {
            // Until this is called, or after Marker is set to null, every touch falls through to
            // the base dispatch.
            Marker = _marker;
            this.infoWindow = infoWindow;
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var handled = false;

            if (Marker != null && Marker.IsInfoWindowShown)
            {
                if (map != null && infoWindow != null)
                {
                    // Make sure that the infoWindow is shown, we have all the needed references and it was actually inflated form xml.
                    if (ev.Action == MotionEventActions.Up || ev.Action == MotionEventActions.Down)
                    {
                        // Get the marker position on the screen
                        Point point = map.Projection.ToScreenLocation(Marker.Position);
                        // Make a copy of the MotionEvent and adjust it's location
                        // so it is relative to the infoWindow left top corner
                        Point infoWindowPoint1 = new Point(point.X - infoWindow.Width / 2, point.Y - infoWindow.Height / 2);
                        // The box is centred on the marker's screen point, e.g. a 200x100 window
                        // at (500,800) spans X 400-600 and Y 750-850.
                        Point infoWindowPoint2 = new Point(point.X + infoWindow.Width / 2, point.Y + infoWindow.Height / 2);

                        // The Y bottom bound is exclusive and the X bounds inclusive, so a touch
                        // exactly on the lower edge goes to the map.
                        if (ev.RawX >= infoWindowPoint1.X && ev.RawX <= infoWindowPoint2.X &&
                            ev.RawY >= infoWindowPoint1.Y - bottomOffsetPixels && ev.RawY < infoWindowPoint2.Y)
                        {
                            // Coordinates become relative to the window's top-left corner, e.g.
                            // raw (450,760) with offset 0 becomes (50,10).
                            MotionEvent copyEv2 = MotionEvent.Obtain(ev.DownTime, ev.EventTime, ev.Action, ev.RawX - infoWindowPoint1.X, ev.RawY - infoWindowPoint1.Y + bottomOffsetPixels, ev.MetaState);
                            // A consumed touch is not passed to the map, so a tap on the window
                            // does not also pan or tap the map.
                            handled = true;
                            infoWindow.DispatchTouchEvent(copyEv2);
                            CustomInfoWindowAdapter.OnInfoWindowTouch(copyEv2);
                            copyEv2.Recycle();
                        }
                    }
                }
            }

            // Touches outside the window keep normal map behaviour.
            return handled || base.DispatchTouchEvent(ev);
        }
    }
}
