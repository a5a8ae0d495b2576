// Part of the stand-in Android host: layout attributes of inflated views and a simple layout pass (LinearLayout stacking,
// FrameLayout/RelativeLayout overlay and rules, lists as rows), so every view gets a position and a size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public partial class View
    {
        internal static ViewStates ParseVisibility(string v) => v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        /// <summary>Reads the view's own attributes from its layout element (each widget adds its own).</summary>
        internal virtual void ApplyXmlAttributes(XmlAttributeSet a)
        {
            if (a.Get("id") != null) Id = AndroidHost.Host.IdFromXml(a.Get("id"));
            if (a.Get("tag") != null) Tag = Resources.Instance.ResolveText(a.Get("tag"));
            if (a.Get("visibility") != null) Visibility = ParseVisibility(a.Get("visibility"));
            if (a.Get("enabled") == "false") Enabled = false;
            if (a.Get("clickable") != null) Clickable = a.Get("clickable") == "true";
            if (a.Get("focusable") == "true") Focusable = true;
            if (a.Get("contentDescription") != null) ContentDescription = Resources.Instance.ResolveText(a.Get("contentDescription"));
            var p = AndroidHost.Host.Px(a.Get("padding"));
            SetPadding(AndroidHost.Host.Px(a.Get("paddingLeft") ?? a.Get("paddingStart") ?? a.Get("paddingHorizontal"), p),
                AndroidHost.Host.Px(a.Get("paddingTop") ?? a.Get("paddingVertical"), p),
                AndroidHost.Host.Px(a.Get("paddingRight") ?? a.Get("paddingEnd") ?? a.Get("paddingHorizontal"), p),
                AndroidHost.Host.Px(a.Get("paddingBottom") ?? a.Get("paddingVertical"), p));
            var bg = a.Get("background");
            if (bg != null)
            {
                // Only color values and @drawable/ names are taken. Other backgrounds, such as
                // @mipmap/, @android:drawable/ or theme attributes, are dropped, where Android
                // would load them.
                if (bg.StartsWith("#") || bg.Contains("color/"))
                {
                    try { SetBackgroundColor(Resources.Instance.ParseColor(bg)); } catch (Exception) { }
                }
                else if (bg.StartsWith("@drawable/"))
                    BackgroundName = bg.Substring(10);
            }
        }

        /// <summary>A drawable background named in the layout (not loaded until asked for).</summary>
        internal string BackgroundName { get; set; }

        protected virtual void OnFinishInflate() { }

        internal void OnFinishInflateInternal() => OnFinishInflate();

        /// <summary>The size the view wants for wrap_content, within the given room (content, without padding).</summary>
        internal virtual (int w, int h) ContentSize(int maxW, int maxH) => (0, 0);
    }

    public partial class ViewGroup
    {
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            // Android's base ViewGroup gives plain LayoutParams without margins. This stub always
            // returns MarginLayoutParams with the margins read from the element.
            var lp = new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            AndroidHost.Host.ReadLayoutParams(lp, attrs as XmlAttributeSet);
            return lp;
        }

        /// <summary>Places the measured children inside this group's own size (default: each at its margins, as a frame).</summary>
        internal virtual void ArrangeChildrenInternal()
        {
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int x = PaddingLeft + (m?.LeftMargin ?? 0), y = PaddingTop + (m?.TopMargin ?? 0);
                var g = AndroidHost.Host.GravityOf(c);
                int innerW = Width - PaddingLeft - PaddingRight, innerH = Height - PaddingTop - PaddingBottom;
                if ((g & GravityFlags.CenterHorizontal) == GravityFlags.CenterHorizontal && (g & GravityFlags.Left) != GravityFlags.Left) x = PaddingLeft + (innerW - c.MeasuredWidth) / 2;
                if ((g & GravityFlags.Right) == GravityFlags.Right && (g & GravityFlags.Left) != GravityFlags.Left) x = Width - PaddingRight - c.MeasuredWidth - (m?.RightMargin ?? 0);
                if ((g & GravityFlags.CenterVertical) == GravityFlags.CenterVertical) y = PaddingTop + (innerH - c.MeasuredHeight) / 2;
                if ((g & GravityFlags.Bottom) == GravityFlags.Bottom) y = Height - PaddingBottom - c.MeasuredHeight - (m?.BottomMargin ?? 0);
                AndroidHost.Host.Place(c, x, y);
            }
        }

        /// <summary>Measures the children in the room given and returns the size they need (default: overlaid, as a frame).</summary>
        internal virtual (int w, int h) MeasureChildren(int innerW, int innerH)
        {
            int w = 0, h = 0;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int mw = (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0), mh = (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                AndroidHost.Host.MeasureView(c, Math.Max(0, innerW - mw), Math.Max(0, innerH - mh));
                w = Math.Max(w, c.MeasuredWidth + mw);
                h = Math.Max(h, c.MeasuredHeight + mh);
            }
            return (w, h);
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH) => MeasureChildren(maxW, maxH);
    }
}

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 pixels with a fixed status bar height. Android takes
        /// these sizes from the device's display.
        /// </summary>
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;
        const int StatusBarHeight = 63;

        static readonly Dictionary<string, int> syntheticIds = new Dictionary<string, int>();

        /// <summary>"@+id/x" to its id in the generated Resource class (a made-up one when the class lacks it).</summary>
        internal static int IdFromXml(string reference)
        {
            var id = Resources.IdOfReference(reference);
            if (id != 0) return id;
            lock (syntheticIds)
            {
                var name = reference.Substring(reference.IndexOf('/') + 1);
                if (!syntheticIds.TryGetValue(name, out id))
                    syntheticIds[name] = id = 0x7e000000 + syntheticIds.Count;
                return id;
            }
        }

        /// <summary>An id's name ("gridView"), "android:home" for framework ids, or the number.</summary>
        public static string IdName(int id)
        {
            var n = Resources.NameOf(id);
            if (n != null) return n;
            lock (syntheticIds)
                foreach (var kv in syntheticIds)
                    if (kv.Value == id) return kv.Key;
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>An id by its name: an app id, else a framework id ("home"), else one made up by a layout; 0 when none.</summary>
        public static int IdByName(string name)
        {
            var id = Resources.IdOf("id", name);
            if (id == 0) id = Resources.IdOf("android:id", name);
            if (id == 0)
                lock (syntheticIds)
                    syntheticIds.TryGetValue(name, out id);
            return id;
        }

        /// <summary>A dimension in pixels: "12dp", "8sp", "3px", "@dimen/x"; the default when absent or not a size.</summary>
        internal static int Px(string value, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(value)) return defaultValue;
            if (value.StartsWith("@dimen/") || value.StartsWith("@android:dimen/"))
            {
                var id = Resources.IdOfReference(value);
                try { return id == 0 ? defaultValue : Resources.Instance.GetDimensionPixelSize(id); } catch (Exception) { return defaultValue; }
            }
            // Any theme attribute reference gives a fixed 147 pixels (56 × 2.625), whatever the
            // attribute is. Android resolves the reference through the theme.
            if (value.StartsWith("?")) return (int)(56 * 2.625f);
            return (int)Math.Round(Resources.DimensionPixels(value));
        }

        static int SizeOf(string v)
        {
            if (v == "match_parent" || v == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (v == null || v == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            return Px(v, ViewGroup.LayoutParams.WrapContent);
        }

        internal static void ReadLayoutParams(ViewGroup.LayoutParams lp, XmlAttributeSet a)
        {
            if (a == null) return;
            lp.Width = SizeOf(a.Get("layout_width"));
            lp.Height = SizeOf(a.Get("layout_height"));
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                int all = Px(a.Get("layout_margin"));
                m.LeftMargin = Px(a.Get("layout_marginLeft") ?? a.Get("layout_marginStart") ?? a.Get("layout_marginHorizontal"), all);
                m.RightMargin = Px(a.Get("layout_marginRight") ?? a.Get("layout_marginEnd") ?? a.Get("layout_marginHorizontal"), all);
                m.TopMargin = Px(a.Get("layout_marginTop") ?? a.Get("layout_marginVertical"), all);
                m.BottomMargin = Px(a.Get("layout_marginBottom") ?? a.Get("layout_marginVertical"), all);
            }
        }

        internal static GravityFlags ParseGravity(string g)
        {
            if (string.IsNullOrEmpty(g)) return GravityFlags.NoGravity;
            GravityFlags r = 0;
            foreach (var part in g.Split('|'))
            {
                switch (part.Trim())
                {
                    case "center": r |= GravityFlags.Center; break;
                    case "center_horizontal": r |= GravityFlags.CenterHorizontal; break;
                    case "center_vertical": r |= GravityFlags.CenterVertical; break;
                    case "right": case "end": r |= GravityFlags.Right; break;
                    case "left": case "start": r |= GravityFlags.Left; break;
                    case "bottom": r |= GravityFlags.Bottom; break;
                    case "top": r |= GravityFlags.Top; break;
                }
            }
            return r;
        }

        internal static GravityFlags GravityOf(View v) =>
            v.LayoutParameters is FrameLayout.LayoutParams f ? f.Gravity :
            v.LayoutParameters is LinearLayout.LayoutParams l ? l.Gravity : ParseGravity(v.Attributes?.Get("layout_gravity"));

        /// <summary>Sets the view's measured size within the room given (match_parent takes the room, wrap_content its content).</summary>
        internal static void MeasureView(View v, int availW, int availH)
        {
            var lp = v.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            int padW = v.PaddingLeft + v.PaddingRight, padH = v.PaddingTop + v.PaddingBottom;
            int w = lp.Width >= 0 ? lp.Width : availW;
            int h = lp.Height >= 0 ? lp.Height : availH;
            var content = v.ContentSize(Math.Max(0, w - padW), Math.Max(0, h - padH));
            if (lp.Width == ViewGroup.LayoutParams.WrapContent) w = Math.Min(availW, content.w + padW);
            if (lp.Height == ViewGroup.LayoutParams.WrapContent) h = v is ScrollView || v is AbsListView ? content.h + padH : Math.Min(Math.Max(availH, 0), content.h + padH);
            if (v is ScrollView && lp.Height != ViewGroup.LayoutParams.WrapContent) h = lp.Height >= 0 ? lp.Height : availH;
            v.RunOnMeasure(Math.Max(0, w), Math.Max(0, h));
        }

        internal static void Place(View v, int x, int y)
        {
            v.Left = x;
            v.Top = y;
            v.Width = v.MeasuredWidth;
            v.Height = v.MeasuredHeight;
            ArrangeChildren(v);
        }

        internal static void ArrangeChildren(View v)
        {
            if (v is ViewGroup g) g.ArrangeChildrenInternal();
        }

        /// <summary>Lays a view tree out in the given room (a window, or a map's info window with its own size).</summary>
        public static void LayoutView(View root, int width, int height, int x = 0, int y = 0)
        {
            MeasureView(root, width, height);
            Place(root, x, y);
        }

        internal static void LayoutScreen(View decor) => LayoutView(decor, ScreenWidth, ScreenHeight - StatusBarHeight, 0, StatusBarHeight);
    }
}
