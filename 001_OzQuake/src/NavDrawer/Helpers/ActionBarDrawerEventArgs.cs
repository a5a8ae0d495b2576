/*
 * Event data for a drawer event: the drawer's view, how far it has slid, and its new state.
 */
using System;
using Android.Views;

namespace NavDrawer.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }
        public float SlideOffset { get; set; }
        public int NewState { get; set; }
    }
}
