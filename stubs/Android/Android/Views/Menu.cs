// Stand-in for Android.Views.IMenu, IMenuItem, MenuInflater of Mono.Android: options menus read from Resources/menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsCheckable { get; }
        bool IsActionViewExpanded { get; }
        View ActionView { get; }
        IMenuItem SetActionView(View view);
        void SetShowAsAction(ShowAsAction actionEnum);
        bool ExpandActionView();
        bool CollapseActionView();
    }

    internal sealed class MenuImpl : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();

        public IMenuItem FindItem(int id)
        {
            foreach (var i in Items)
            {
                if (i.ItemId == id) return i;
                var sub = i.SubMenu?.FindItem(id);
                if (sub != null) return sub;
            }
            return null;
        }
    }

    internal sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public int GroupId { get; set; }
        public int Order { get; set; }
        public string TitleFormatted { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsChecked { get; set; }
        public bool IsCheckable { get; set; }
        public bool IsActionViewExpanded { get; private set; }
        public IMenu SubMenu { get; set; }
        public View ActionView { get; set; }
        public ShowAsAction ShowAsAction { get; set; }
        public string IconName { get; set; }
        internal AndroidX.Core.View.MenuItemCompat.IOnActionExpandListener ExpandListener { get; set; }

        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;

        public bool ExpandActionView()
        {
            // Expansion needs only an action view here; Android also requires the
            // collapseActionView show-as-action flag.
            if (ActionView == null || IsActionViewExpanded) return false;
            if (ExpandListener != null && !ExpandListener.OnMenuItemActionExpand(this)) return false;
            IsActionViewExpanded = true;
            return true;
        }

        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded) return false;
            if (ExpandListener != null && !ExpandListener.OnMenuItemActionCollapse(this)) return false;
            IsActionViewExpanded = false;
            return true;
        }

        public override string ToString() => TitleFormatted;
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = Resources.LoadXml(menuRes);
            // Accepts only this stub's MenuImpl; any other IMenu throws InvalidCastException,
            // while Android accepts any Menu.
            AddItems(doc.Root, (MenuImpl)menu, 0);
        }

        void AddItems(XElement parent, MenuImpl menu, int groupId)
        {
            foreach (var e in parent.Elements())
            {
                var a = new Android.Util.XmlAttributeSet(e);
                if (e.Name.LocalName == "group")
                {
                    // Only the group's id reaches its items; Android also applies the group's
                    // visible, enabled and checkableBehavior to them.
                    AddItems(e, menu, Resources.IdOfReference(a.Get("id")));
                    continue;
                }
                if (e.Name.LocalName != "item") continue;
                var item = new MenuItemImpl
                {
                    ItemId = Resources.IdOfReference(a.Get("id")),
                    GroupId = groupId,
                    TitleFormatted = Resources.Instance.ResolveText(a.Get("title")),
                    IsVisible = a.Get("visible") != "false",
                    IsEnabled = a.Get("enabled") != "false",
                    IsCheckable = a.Get("checkable") == "true",
                    IsChecked = a.Get("checked") == "true",
                    Order = int.TryParse(a.Get("orderInCategory"), out var o) ? o : 0,
                    IconName = a.Get("icon")?.Substring(a.Get("icon").IndexOf('/') + 1),
                };
                var show = a.Get("showAsAction") ?? "";
                if (show.Contains("always")) item.ShowAsAction |= ShowAsAction.Always;
                if (show.Contains("ifRoom")) item.ShowAsAction |= ShowAsAction.IfRoom;
                if (show.Contains("collapseActionView")) item.ShowAsAction |= ShowAsAction.CollapseActionView;
                var actionViewClass = a.Get("actionViewClass");
                // Only classes ending in SearchView get an action view; Android instantiates any
                // actionViewClass.
                if (actionViewClass != null && actionViewClass.EndsWith("SearchView"))
                    item.ActionView = new Android.Widget.SearchView(context) { MenuItem = item };
                var sub = e.Element("menu");
                if (sub != null)
                {
                    var subMenu = new MenuImpl();
                    AddItems(sub, subMenu, 0);
                    item.SubMenu = subMenu;
                }
                // Items stay in XML order; Android sorts them by orderInCategory and category.
                menu.Items.Add(item);
            }
        }
    }
}
