// Stand-in for Google.Android.Material.Navigation.NavigationView: a drawer's menu (app:menu) and header (app:headerLayout).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Google.Android.Material.Navigation
{
    public partial class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        readonly MenuImpl menu = new MenuImpl();
        public IMenu Menu => menu;
        public View HeaderView { get; private set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, menu);

        public View InflateHeaderView(int res)
        {
            // This stub adds the header as a direct child of this view. Material places it in a
            // header container at the top of the drawer's scrolling menu list.
            HeaderView = LayoutInflater.From(Context).Inflate(res, this, false);
            AddView(HeaderView);
            return HeaderView;
        }

        public void SetCheckedItem(int id)
        {
            foreach (var i in menu.Items) i.IsChecked = i.ItemId == id;
        }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            var m = a.Get("menu");
            if (m != null) InflateMenu(Resources.IdOfReference(m));
            var h = a.Get("headerLayout");
            if (h != null) InflateHeaderView(Resources.IdOfReference(h));
        }

        /// <summary>A tap on a menu item of the drawer.</summary>
        internal bool SelectItem(IMenuItem item)
        {
            var e = new NavigationItemSelectedEventArgs(true, item);
            NavigationItemSelected?.Invoke(this, e);
            if (e.Handled && item.IsCheckable) SetCheckedItem(item.ItemId);
            return e.Handled;
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH) => (Math.Min(maxW, (int)(280 * 2.625f)), maxH);

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
