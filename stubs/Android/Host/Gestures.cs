// Part of the stand-in Android host: the device's gestures on the app (tap, type, menu, nav, choose, button, pref,
// refresh, back). Each runs on the UI thread, then waits until the app is idle. A gesture that finds nothing to act on
// throws InvalidOperationException with the reason.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>Taps the SDK stand-ins handle themselves (a view in a map's info window): true when handled.</summary>
        public static readonly List<Func<string, int?, bool>> TapHooks = new List<Func<string, int?, bool>>();

        static void Gesture(Action action)
        {
            RunOnUi(() =>
            {
                if (TopActivity == null) throw new InvalidOperationException("the app is not running");
                action();
            });
            WaitIdle();
        }

        static void InApp()
        {
            if (OutsideApps.Count > 0)
                throw new InvalidOperationException("another app is in front (" + (OutsideApps[OutsideApps.Count - 1].intent.Action ?? "") + "); `back` returns to the app");
        }

        static int RequireId(string idName)
        {
            var id = IdByName(idName);
            if (id == 0) throw new InvalidOperationException("no id named " + idName);
            return id;
        }

        /// <summary>The shown view with that id: in the topmost dialog first, then in the activity's window.</summary>
        internal static View FindShown(int id)
        {
            var d = TopDialog;
            if (d != null)
            {
                if (d.ContentView != null) LayoutView(d.ContentView, ScreenWidth - 100, ScreenHeight - 200);
                var v = FindShownIn(d.ContentView, id) ?? FindShownIn((d as Android.App.AlertDialog)?.ListView, id);
                if (v != null) return v;
            }
            var top = TopActivity;
            if (top == null) return null;
            LayoutScreen(top.Decor);
            return FindShownIn(top.Decor, id);
        }

        static View FindShownIn(View v, int id)
        {
            if (v == null || Hidden(v)) return null;
            if (v.Id == id) return v;
            if (v is AbsListView) return null;
            if (v is ViewGroup g)
                foreach (var c in g.Children.ToList())
                {
                    var r = FindShownIn(c, id);
                    if (r != null) return r;
                }
            return null;
        }

        static void ScreenOrigin(View v, out float x, out float y)
        {
            x = 0; y = 0;
            for (var p = v; p != null; p = p.Parent as View)
            {
                x += p.GetX();
                y += p.GetY();
            }
        }

        /// <summary>A finger's tap on the view's centre: down and up, to the view (or, when it takes no touches, its parents).</summary>
        internal static void TapView(View target)
        {
            ScreenOrigin(target, out var tx, out var ty);
            float cx = tx + target.Width / 2f, cy = ty + target.Height / 2f;
            long t = Environment.TickCount64;
            for (var v = target; v != null; v = v.Parent as View)
            {
                ScreenOrigin(v, out var vx, out var vy);
                var down = MotionEvent.Obtain(t, t, MotionEventActions.Down, cx - vx, cy - vy, MetaKeyStates.None);
                down.SetRaw(cx, cy);
                if (!v.DispatchTouchEvent(down)) continue;
                var up = MotionEvent.Obtain(t, t + 80, MotionEventActions.Up, cx - vx, cy - vy, MetaKeyStates.None);
                up.SetRaw(cx, cy);
                v.DispatchTouchEvent(up);
                return;
            }
        }

        /// <summary>`tap ID [ROW]`: taps the view with that id, or that row of the list or grid with that id.</summary>
        public static void Tap(string idName, int? row) => Gesture(() =>
        {
            InApp();
            var id = IdByName(idName);
            var view = id == 0 ? null : FindShown(id);
            if (view == null)
            {
                foreach (var hook in TapHooks.ToList())
                    if (hook(idName, row)) return;
                throw new InvalidOperationException("no view " + idName + " on the screen");
            }
            if (row.HasValue)
            {
                var list = view as AbsListView ?? throw new InvalidOperationException(idName + " is not a list or grid");
                var rows = list.Rows;
                if (row.Value < 0 || row.Value >= rows.Count) throw new InvalidOperationException(idName + " has no row " + row.Value + " (" + rows.Count + " rows)");
                list.PerformItemClick(rows[row.Value], row.Value, list.Adapter.GetItemId(row.Value));
                return;
            }
            if (!view.Enabled) throw new InvalidOperationException(idName + " is disabled");
            TapView(view);
        });

        /// <summary>`type ID TEXT`: replaces an EditText's text (null or empty empties it); on a SearchView (also a menu item's), submits TEXT.</summary>
        public static void Type(string idName, string text) => Gesture(() =>
        {
            InApp();
            var id = RequireId(idName);
            var view = FindShown(id);
            if (view == null)
            {
                var item = EnsureMenu(TopActivity).FindItem(id);
                if (item?.ActionView is SearchView)
                {
                    if (!item.IsActionViewExpanded) PerformMenuItem(TopActivity, item);
                    view = item.ActionView;
                }
            }
            switch (view)
            {
                case SearchView s:
                    s.SetQuery(text ?? "", !string.IsNullOrEmpty(text));
                    break;
                case TextView t:
                    if (!t.Enabled) throw new InvalidOperationException(idName + " is disabled");
                    t.Text = text ?? "";
                    break;
                case null:
                    throw new InvalidOperationException("no view " + idName + " on the screen");
                default:
                    throw new InvalidOperationException(idName + " takes no text");
            }
        });

        static void PerformMenuItem(Activity a, IMenuItem item)
        {
            if (!item.IsEnabled) throw new InvalidOperationException("the menu item is disabled");
            bool collapsible = item.ActionView != null && (((MenuItemImpl)item).ShowAsAction & ShowAsAction.CollapseActionView) != 0;
            a.OnMenuItemSelected(0, item);
            if (collapsible) item.ExpandActionView();
        }

        /// <summary>`menu ID`: chooses an options-menu item; `menu home` presses the toolbar's home (up or drawer) button.</summary>
        public static void Menu(string idName) => Gesture(() =>
        {
            InApp();
            var top = TopActivity;
            if (idName == "home")
            {
                var item = new MenuItemImpl { ItemId = Android.Resource.Id.Home, TitleFormatted = "home" };
                var toolbar = (top as AppCompatActivity)?.SupportActionBar?.Toolbar;
                if (!top.OnMenuItemSelected(0, item))
                    toolbar?.RaiseNavigationClick();
                return;
            }
            var menu = EnsureMenu(top);
            var found = menu.FindItem(RequireId(idName));
            if (found == null || !found.IsVisible) throw new InvalidOperationException("no menu item " + idName);
            PerformMenuItem(top, found);
        });

        /// <summary>`nav ID`: chooses an item of the navigation drawer's menu.</summary>
        public static void Nav(string idName) => Gesture(() =>
        {
            InApp();
            var nav = FindAll<NavigationView>(TopActivity.Decor).FirstOrDefault() ?? throw new InvalidOperationException("no navigation drawer");
            var item = nav.Menu.FindItem(RequireId(idName)) ?? throw new InvalidOperationException("no drawer item " + idName);
            nav.SelectItem(item);
        });

        static IEnumerable<T> FindAll<T>(View v) where T : View
        {
            if (v is T t) yield return t;
            if (v is ViewGroup g && !(v is AbsListView))
                foreach (var c in g.Children.ToList())
                    foreach (var r in FindAll<T>(c)) yield return r;
        }

        /// <summary>`choose ROW`: taps that row of the open dialog's list.</summary>
        public static void Choose(int row) => Gesture(() =>
        {
            InApp();
            var d = TopDialog ?? throw new InvalidOperationException("no dialog is open");
            if (d is Android.App.AlertDialog a && a.ListView != null)
            {
                a.ChooseRow(row);
                return;
            }
            var list = d.ContentView == null ? null : FindAll<AbsListView>(d.ContentView).FirstOrDefault();
            if (list == null) throw new InvalidOperationException("the dialog has no list");
            var rows = list.Rows;
            if (row < 0 || row >= rows.Count) throw new InvalidOperationException("the dialog's list has no row " + row);
            list.PerformItemClick(rows[row], row, row);
        });

        /// <summary>`button positive|negative|neutral`: presses that button of the open dialog.</summary>
        public static void Button(string which) => Gesture(() =>
        {
            InApp();
            var d = TopDialog as Android.App.AlertDialog ?? throw new InvalidOperationException("no dialog with buttons is open");
            switch ((which ?? "").ToLowerInvariant())
            {
                case "positive": case "ok": d.PressButton(-1); break;
                case "negative": case "cancel": d.PressButton(-2); break;
                case "neutral": d.PressButton(-3); break;
                default: throw new InvalidOperationException("button positive, negative or neutral");
            }
        });

        /// <summary>`pref KEY`: taps the preference with that key on the shown preference screen.</summary>
        public static void Pref(string key) => Gesture(() =>
        {
            InApp();
            var top = TopActivity;
            var pref = top.FragmentHosts.SelectMany(m => m.AllFragments()).OfType<PreferenceFragment>()
                .Where(f => f.State >= 4).Select(f => f.FindPreference(key)).FirstOrDefault(p => p != null);
            if (pref == null) throw new InvalidOperationException("no preference " + key + " on the screen");
            pref.PerformClick();
        });

        /// <summary>`refresh ID`: the pull-to-refresh gesture on that view.</summary>
        public static void Refresh(string idName) => Gesture(() =>
        {
            InApp();
            var view = FindShown(RequireId(idName)) ?? throw new InvalidOperationException("no view " + idName + " on the screen");
            view.OnDeviceRefresh();
        });

        /// <summary>`back`: returns from an outside app; else closes the open dialog, an open search or drawer; else the
        /// activity's back key (OnKeyUp: OnBackPressed, which pops the fragment back stack or finishes).</summary>
        public static void Back() => Gesture(() =>
        {
            if (ReturnFromOutsideApp()) return;
            var d = TopDialog;
            if (d != null)
            {
                if (d.CancelableFlag) d.Cancel();
                return;
            }
            var top = TopActivity;
            var expanded = ((MenuImpl)EnsureMenu(top)).Items.FirstOrDefault(i => i.IsActionViewExpanded);
            if (expanded != null)
            {
                expanded.CollapseActionView();
                return;
            }
            var drawer = FindAll<DrawerLayout>(top.Decor).FirstOrDefault(x => x.OpenDrawerView != null);
            if (drawer != null)
            {
                drawer.CloseDrawers();
                return;
            }
            var e = new KeyEvent(KeyEventActions.Down, Keycode.Back);
            if (!top.OnKeyDown(Keycode.Back, e))
                top.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
        });
    }
}
