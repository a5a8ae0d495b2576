// Stand-in for PullToRefresharp.Android.Widget.GridView of the PullToRefresharp library: a grid that raises
// RefreshActivated when pulled (the device's `refresh ID` gesture) and shows its refreshing state until completed.
using System;
using Android.Content;
using Android.Util;

namespace PullToRefresharp.Android.Widget
{
    public partial class GridView : global::Android.Widget.GridView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public event EventHandler RefreshActivated;

        public bool PullToRefreshEnabled { get; set; } = true;
        public bool IsRefreshing { get; private set; }

        /// <summary>The device's pull gesture.</summary>
        public override void OnDeviceRefresh()
        {
            if (!PullToRefreshEnabled)
                return;
            IsRefreshing = true;
            RefreshActivated?.Invoke(this, EventArgs.Empty);
        }

        public void OnRefreshCompleted() => IsRefreshing = false;

        public void SetRefreshCompleted() => OnRefreshCompleted();
    }
}
