// Stand-in for PullToRefresharp.Android.Widget.GridView of the PullToRefresharp library: a grid that raises
// RefreshActivated when pulled (the device's `refresh ID` gesture) and shows its refreshing state until completed.
using System;
using Android.Content;
using Android.Util;

namespace PullToRefresharp.Android.Widget
{
    public partial class GridView : global::Android.Widget.GridView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler RefreshActivated;

        bool refreshing;

        /// <summary>The device's pull gesture.</summary>
        public override void OnDeviceRefresh()
        {
            refreshing = true;
            RefreshActivated?.Invoke(this, EventArgs.Empty);
        }

        public void OnRefreshCompleted() => refreshing = false;

        /// <summary>While a pull's refresh runs, the screen dump says so.</summary>
        public override string DescribeForScreen() => refreshing ? Count + " rows (refreshing)" : null;
    }
}
