// Stand-in for AndroidX.DrawerLayout.Widget.DrawerLayout: the content, and drawers (children with a layout_gravity)
// that are shown only while open.
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace AndroidX.DrawerLayout.Widget
{
    public partial class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        View openDrawer;

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        internal static bool IsDrawer(View v) => Host.ParseGravity(v.Attributes?.Get("layout_gravity")) != GravityFlags.NoGravity || v.LayoutParameters is LayoutParams;

        View DrawerFor(int gravity)
        {
            bool end = (gravity & 5) == 5 && gravity != GravityCompatStart;
            return Children.FirstOrDefault(c => IsDrawer(c) && (((Host.ParseGravity(c.Attributes?.Get("layout_gravity")) & GravityFlags.Right) == GravityFlags.Right) == end))
                ?? Children.FirstOrDefault(IsDrawer);
        }

        const int GravityCompatStart = 8388611;

        public void OpenDrawer(int gravity) => OpenDrawer(DrawerFor(gravity));

        public void OpenDrawer(View drawerView)
        {
            if (drawerView == null || openDrawer == drawerView) return;
            openDrawer = drawerView;
            // DrawerOpened fires at once with no slide, and any drawer already open stays recorded
            // only as replaced. Android raises it after the open animation settles.
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawerView));
        }

        public void CloseDrawers()
        {
            if (openDrawer == null) return;
            var d = openDrawer;
            openDrawer = null;
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(d));
        }

        internal View OpenDrawerView => openDrawer;

        /// <summary>Closed drawers are off the screen: they take no touches and are not shown.</summary>
        internal bool IsOffScreen(View child) => IsDrawer(child) && child != openDrawer;

        internal override void ArrangeChildrenInternal()
        {
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                // Every closed drawer is parked just left of the layout, whichever side its
                // gravity names, unlike Android, which keeps end drawers past the right edge.
                Host.Place(c, IsOffScreen(c) ? -c.MeasuredWidth : 0, 0);
            }
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (openDrawer != null)
            {
                if (ev.GetX() >= openDrawer.GetX() && ev.GetX() < openDrawer.GetX() + openDrawer.Width)
                {
                    ev.OffsetLocation(-openDrawer.GetX(), -openDrawer.GetY());
                    var r = openDrawer.DispatchTouchEvent(ev);
                    ev.OffsetLocation(openDrawer.GetX(), openDrawer.GetY());
                    return r;
                }
                if ((ev.Action & MotionEventActions.Mask) == MotionEventActions.Up) CloseDrawers();
                return true;
            }
            return base.DispatchTouchEvent(ev);
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
