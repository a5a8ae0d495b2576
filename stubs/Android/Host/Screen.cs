// Part of the stand-in Android host: the `screen` gesture's text (activity and title, visible views with ids and their
// text or state, list rows as the adapter builds them, the options menu, an open dialog, web views, preference screens,
// and the SDK stand-ins' parts: map, HUD, ads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.Res;
using Android.Preferences;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

namespace Android.Views
{
    public partial class View
    {
        /// <summary>What the screen dump says of this view (null: the host's own description). SDK views (ads, maps) override it.</summary>
        public virtual string DescribeForScreen() => null;
    }
}

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>More parts of the screen (the map, the progress HUD, ads...): each returns its lines, or null.</summary>
        public static readonly List<Func<string>> ScreenParts = new List<Func<string>>();

        /// <summary>The text of the `screen` gesture.</summary>
        public static string Screen() => RunOnUi(() =>
        {
            var sb = new StringBuilder();
            var top = TopActivity;
            if (OutsideApps.Count > 0)
                sb.AppendLine("outside app (back returns): " + OutsideApps[OutsideApps.Count - 1].intent.Describe());
            if (top == null)
                sb.AppendLine("no activity");
            else
            {
                var title = (top as AppCompatActivity)?.SupportActionBar?.Title ?? top.Title;
                sb.AppendLine("activity " + top.GetType().Name + " \"" + title + "\"");
                var menu = EnsureMenu(top);
                var items = ((MenuImpl)menu).Items.Where(i => i.IsVisible).ToList();
                var homeIcon = (top as AppCompatActivity)?.SupportActionBar?.HomeIndicator;
                if ((top as AppCompatActivity)?.SupportActionBar != null)
                    sb.AppendLine("toolbar: home" + (homeIcon != null ? " (" + homeIcon + ")" : ""));
                if (items.Count > 0)
                    sb.AppendLine("menu: " + string.Join(" | ", items.Select(MenuItemText)));
                LayoutScreen(top.Decor);
                DumpView(sb, top.Decor, 0);
            }
            foreach (var d in ShownDialogs)
                DumpDialog(sb, d);
            foreach (var part in ScreenParts.ToList())
            {
                string text;
                try { text = part(); } catch (Exception e) { text = "(" + e.Message + ")"; }
                if (!string.IsNullOrEmpty(text)) sb.AppendLine(text.TrimEnd());
            }
            return sb.ToString().TrimEnd();
        });

        static string MenuItemText(MenuItemImpl i)
        {
            var s = IdName(i.ItemId) + " \"" + i.TitleFormatted + "\"";
            if (i.IsCheckable) s += i.IsChecked ? " [x]" : " [ ]";
            if (i.ActionView is SearchView sv && i.IsActionViewExpanded) s += " (search open: \"" + sv.Query + "\")";
            if (!i.IsEnabled) s += " (disabled)";
            return s;
        }

        internal static IMenu EnsureMenu(Activity a)
        {
            // A menu already built is reused while MenuValid stays set, so OnPrepareOptionsMenu
            // runs only when the menu is rebuilt here; Android also calls it before each showing
            // of the options menu.
            if (a.MenuValid && a.OptionsMenu != null) return a.OptionsMenu;
            var menu = new MenuImpl();
            a.OptionsMenu = menu;
            a.MenuValid = true;
            a.OnCreateOptionsMenu(menu);
            foreach (var m in a.FragmentHosts) m.CreateOptionsMenu(menu, a.MenuInflater);
            a.OnPrepareOptionsMenu(menu);
            foreach (var m in a.FragmentHosts) m.PrepareOptionsMenu(menu);
            return menu;
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

        /// <summary>A view's text or state, or null when there is nothing to say.</summary>
        internal static string Describe(View v)
        {
            var own = v.DescribeForScreen();
            if (own != null) return own;
            var parts = new List<string>();
            switch (v)
            {
                case EditText e:
                    parts.Add(Quote(e.Text));
                    if (string.IsNullOrEmpty(e.Text) && e.Hint != null) parts.Add("hint " + Quote(e.Hint));
                    break;
                case CompoundButton c:
                    parts.Add((c.Checked ? "[x] " : "[ ] ") + Quote(c.Text));
                    break;
                case CheckedTextView c:
                    parts.Add((c.Checked ? "[x] " : "[ ] ") + Quote(c.Text));
                    break;
                case TextView t:
                    parts.Add(Quote(t.Text));
                    break;
                case ImageView i:
                    if (i.ImageBitmap != null) parts.Add("bitmap " + i.ImageBitmap.Width + "x" + i.ImageBitmap.Height);
                    else if (i.ImageName != null) parts.Add("image " + i.ImageName);
                    break;
                case WebView w:
                    if (w.Html != null) parts.Add("html " + Quote(w.Html.Length > 300 ? w.Html.Substring(0, 300) + "..." : w.Html));
                    else parts.Add("url " + (w.Url ?? "(none)"));
                    break;
                case SearchView s:
                    parts.Add("search " + Quote(s.Query));
                    break;
                case ProgressBar p:
                    parts.Add(p.Indeterminate ? "progress (spinning)" : "progress " + p.Progress + "/" + p.Max);
                    break;
                case AbsListView l:
                    parts.Add(l.Count + " rows");
                    break;
                case AndroidX.AppCompat.Widget.Toolbar tb:
                    if (tb.Title != null) parts.Add(Quote(tb.Title));
                    break;
            }
            if (v.BackgroundColor is Android.Graphics.Color c2) parts.Add("bg #" + ((uint)c2.ToArgb() & 0xFFFFFF).ToString("X6"));
            else if (v.Background != null && Android.Content.Res.Resources.DrawableNames.TryGetValue(v.Background, out var bn)) parts.Add("bg " + bn);
            if (v is TextView tv && tv.CurrentTextColor != Android.Graphics.Color.Black && !(v is Button) && v.BackgroundColor == null && tv.CurrentTextColor.ToArgb() != 0)
                parts.Add("color #" + ((uint)tv.CurrentTextColor.ToArgb() & 0xFFFFFF).ToString("X6"));
            if (!v.Enabled) parts.Add("(disabled)");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        static bool Hidden(View v)
        {
            if (v.Visibility != ViewStates.Visible) return true;
            return v.Parent is DrawerLayout d && d.IsOffScreen(v);
        }

        static void DumpView(StringBuilder sb, View v, int depth)
        {
            if (Hidden(v)) return;
            var desc = Describe(v);
            bool named = v.Id != View.NoId && v.Id != 0;
            bool print = named || (desc != null && (v is TextView || v.DescribeForScreen() != null) && !(v is EditText));
            if (print)
            {
                sb.Append(new string(' ', 2 + depth * 2));
                sb.Append(named ? IdName(v.Id) : "-");
                sb.Append(" " + v.GetType().Name);
                if (desc != null) sb.Append(" " + desc);
                sb.AppendLine();
            }
            int childDepth = print ? depth + 1 : depth;
            if (v is Google.Android.Material.Navigation.NavigationView nav)
            {
                foreach (var item in ((MenuImpl)nav.Menu).Items.Where(i => i.IsVisible))
                    sb.AppendLine(new string(' ', 2 + childDepth * 2) + "item " + MenuItemText(item));
            }
            if (v is PreferenceListView pl)
            {
                DumpPreferences(sb, pl.Fragment.PreferenceScreen, childDepth);
                return;
            }
            if (v is AbsListView list)
            {
                var rows = list.Rows;
                for (int i = 0; i < rows.Count; i++)
                    sb.AppendLine(new string(' ', 2 + childDepth * 2) + "[" + i + "] " + RowText(rows[i]) + (list.ChoiceMode != ChoiceMode.None && list.IsItemChecked(i) ? " (checked)" : ""));
                return;
            }
            if (v is ViewGroup g)
                foreach (var c in g.Children.ToList())
                    DumpView(sb, c, childDepth);
        }

        /// <summary>A list row on one line: its shown views with ids (and unnamed texts).</summary>
        internal static string RowText(View row)
        {
            var parts = new List<string>();
            void Walk(View v)
            {
                if (Hidden(v)) return;
                var desc = Describe(v);
                bool named = v.Id != View.NoId && v.Id != 0;
                if (desc != null && (named || v is TextView || v.DescribeForScreen() != null))
                    parts.Add((named && v.Id != Android.Resource.Id.Text1 ? IdName(v.Id) + " " : "") + desc);
                if (v is ViewGroup g && !(v is AbsListView))
                    foreach (var c in g.Children) Walk(c);
            }
            Walk(row);
            return string.Join(" | ", parts);
        }

        static void DumpPreferences(StringBuilder sb, PreferenceGroup group, int depth)
        {
            if (group == null) { sb.AppendLine(new string(' ', 2 + depth * 2) + "(no preferences yet)"); return; }
            foreach (var p in group.Items.ToList())
            {
                var line = new StringBuilder(new string(' ', 2 + depth * 2));
                line.Append(p is PreferenceCategory ? "category " : "pref ");
                line.Append(p.Key ?? "-");
                if (p.Title != null) line.Append(" " + Quote(p.Title));
                if (p.StateText != null) line.Append(" " + p.StateText);
                if (!string.IsNullOrEmpty(p.Summary)) line.Append(" summary " + Quote(p.Summary));
                if (!p.Enabled) line.Append(" (disabled)");
                sb.AppendLine(line.ToString());
                if (p is PreferenceGroup g) DumpPreferences(sb, g, depth + 1);
            }
        }

        static void DumpDialog(StringBuilder sb, Dialog d)
        {
            sb.AppendLine("dialog" + (d.TitleText != null ? " " + Quote(d.TitleText) : ""));
            var a = d as Android.App.AlertDialog;
            if (a?.MessageText != null) sb.AppendLine("  message " + Quote(a.MessageText));
            if (d.ContentView != null)
            {
                LayoutView(d.ContentView, ScreenWidth - 100, ScreenHeight - 200);
                DumpView(sb, d.ContentView, 1);
            }
            if (a?.ListView != null)
            {
                var list = a.ListView;
                var rows = list.Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    var mark = list.ChoiceMode == ChoiceMode.Single ? (list.IsItemChecked(i) ? "(o) " : "( ) ")
                        : list.ChoiceMode == ChoiceMode.Multiple ? ((rows[i] as ICheckable)?.Checked == true ? "[x] " : "[ ] ") : "";
                    sb.AppendLine("  [" + i + "] " + mark + ((rows[i] as TextView)?.Text ?? RowText(rows[i])));
                }
            }
            if (a != null && a.Buttons.Count > 0)
            {
                var names = new Dictionary<int, string> { { -1, "positive" }, { -2, "negative" }, { -3, "neutral" } };
                sb.AppendLine("  buttons: " + string.Join(", ", a.Buttons.OrderBy(b => b.Key == -1 ? 0 : b.Key == -3 ? 1 : 2).Where(b => b.Value.text != null).Select(b => names[b.Key] + " " + Quote(b.Value.text))));
            }
        }
    }
}
