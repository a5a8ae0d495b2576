// Stand-in for Android.Widget's layouts and simple widgets of Mono.Android: LinearLayout, FrameLayout, RelativeLayout,
// ScrollView, ImageView, ProgressBar, Space, Toast, SearchView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            if (a.Get("orientation") == "vertical") Orientation = Orientation.Vertical;
            if (a.Get("gravity") != null) Gravity = Host.ParseGravity(a.Get("gravity"));
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var lp = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            Host.ReadLayoutParams(lp, attrs as XmlAttributeSet);
            var a = attrs as XmlAttributeSet;
            if (a?.Get("layout_weight") != null) lp.Weight = float.Parse(a.Get("layout_weight"), System.Globalization.CultureInfo.InvariantCulture);
            lp.Gravity = Host.ParseGravity(a?.Get("layout_gravity"));
            return lp;
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Vertical ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        bool Vertical => Orientation == Orientation.Vertical;

        internal override (int w, int h) MeasureChildren(int innerW, int innerH)
        {
            int used = 0, cross = 0;
            float weights = 0;
            var visible = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            foreach (var c in visible)
            {
                var m = c.LayoutParameters as MarginLayoutParams;
                float weight = (c.LayoutParameters as LayoutParams)?.Weight ?? 0;
                if (weight > 0) { weights += weight; continue; }
                int ml = m?.LeftMargin ?? 0, mt = m?.TopMargin ?? 0, mr = m?.RightMargin ?? 0, mb = m?.BottomMargin ?? 0;
                if (Vertical)
                {
                    Host.MeasureView(c, Math.Max(0, innerW - ml - mr), Math.Max(0, innerH - used - mt - mb));
                    if (c.LayoutParameters?.Height == ViewGroup.LayoutParams.MatchParent && Children.Count > 1)
                        c.RunOnMeasure(c.MeasuredWidth, Math.Max(0, innerH - used - mt - mb - RestMinimum(visible, c)));
                    used += c.MeasuredHeight + mt + mb;
                    cross = Math.Max(cross, c.MeasuredWidth + ml + mr);
                }
                else
                {
                    Host.MeasureView(c, Math.Max(0, innerW - used - ml - mr), Math.Max(0, innerH - mt - mb));
                    used += c.MeasuredWidth + ml + mr;
                    cross = Math.Max(cross, c.MeasuredHeight + mt + mb);
                }
            }
            int left = Math.Max(0, (Vertical ? innerH : innerW) - used);
            foreach (var c in visible)
            {
                float weight = (c.LayoutParameters as LayoutParams)?.Weight ?? 0;
                if (weight <= 0) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int share = (int)(left * weight / weights);
                if (Vertical)
                {
                    Host.MeasureView(c, innerW - (m?.LeftMargin ?? 0) - (m?.RightMargin ?? 0), share);
                    c.RunOnMeasure(c.MeasuredWidth, share);
                    used += share;
                    cross = Math.Max(cross, c.MeasuredWidth);
                }
                else
                {
                    Host.MeasureView(c, share, innerH - (m?.TopMargin ?? 0) - (m?.BottomMargin ?? 0));
                    c.RunOnMeasure(share, c.MeasuredHeight);
                    used += share;
                    cross = Math.Max(cross, c.MeasuredHeight);
                }
            }
            return Vertical ? (cross, used) : (used, cross);
        }

        /// <summary>The room the views after this one need (so a match_parent child leaves them theirs).</summary>
        int RestMinimum(List<View> visible, View c)
        {
            int rest = 0;
            foreach (var o in visible.Skip(visible.IndexOf(c) + 1))
            {
                if (o.LayoutParameters?.Height >= 0) rest += o.LayoutParameters.Height;
                else if (o.LayoutParameters?.Height == ViewGroup.LayoutParams.WrapContent) { Host.MeasureView(o, Width > 0 ? Width : Host.ScreenWidth, Host.ScreenHeight); rest += o.MeasuredHeight; }
            }
            return rest;
        }

        internal override void ArrangeChildrenInternal()
        {
            int pos = Vertical ? PaddingTop : PaddingLeft;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                var g = (c.LayoutParameters as LayoutParams)?.Gravity ?? 0;
                if (Vertical)
                {
                    int x = PaddingLeft + (m?.LeftMargin ?? 0);
                    if ((g & GravityFlags.CenterHorizontal) == GravityFlags.CenterHorizontal || (Gravity & GravityFlags.CenterHorizontal) == GravityFlags.CenterHorizontal)
                        x = (Width - c.MeasuredWidth) / 2;
                    Host.Place(c, x, pos + (m?.TopMargin ?? 0));
                    pos += c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                }
                else
                {
                    int y = PaddingTop + (m?.TopMargin ?? 0);
                    if ((g & GravityFlags.CenterVertical) == GravityFlags.CenterVertical || (Gravity & GravityFlags.CenterVertical) == GravityFlags.CenterVertical)
                        y = (Height - c.MeasuredHeight) / 2;
                    Host.Place(c, pos + (m?.LeftMargin ?? 0), y);
                    pos += c.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0);
                }
            }
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var lp = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            Host.ReadLayoutParams(lp, attrs as XmlAttributeSet);
            lp.Gravity = Host.ParseGravity((attrs as XmlAttributeSet)?.Get("layout_gravity"));
            return lp;
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
        AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
        CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15,
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        static readonly (string attr, LayoutRules rule)[] ruleNames =
        {
            ("layout_toLeftOf", LayoutRules.LeftOf), ("layout_toStartOf", LayoutRules.LeftOf), ("layout_toRightOf", LayoutRules.RightOf),
            ("layout_toEndOf", LayoutRules.RightOf), ("layout_above", LayoutRules.Above), ("layout_below", LayoutRules.Below),
            ("layout_alignLeft", LayoutRules.AlignLeft), ("layout_alignStart", LayoutRules.AlignLeft), ("layout_alignTop", LayoutRules.AlignTop),
            ("layout_alignRight", LayoutRules.AlignRight), ("layout_alignEnd", LayoutRules.AlignRight), ("layout_alignBottom", LayoutRules.AlignBottom),
            ("layout_alignParentLeft", LayoutRules.AlignParentLeft), ("layout_alignParentStart", LayoutRules.AlignParentLeft),
            ("layout_alignParentTop", LayoutRules.AlignParentTop), ("layout_alignParentRight", LayoutRules.AlignParentRight),
            ("layout_alignParentEnd", LayoutRules.AlignParentRight), ("layout_alignParentBottom", LayoutRules.AlignParentBottom),
            ("layout_centerInParent", LayoutRules.CenterInParent), ("layout_centerHorizontal", LayoutRules.CenterHorizontal),
            ("layout_centerVertical", LayoutRules.CenterVertical),
        };

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var lp = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            var a = attrs as XmlAttributeSet;
            Host.ReadLayoutParams(lp, a);
            if (a != null)
                foreach (var (attr, rule) in ruleNames)
                {
                    var v = a.Get(attr);
                    if (v == null || v == "false") continue;
                    lp.AddRule(rule, v == "true" ? -1 : Host.IdFromXml(v));
                }
            return lp;
        }

        internal override (int w, int h) MeasureChildren(int innerW, int innerH)
        {
            var size = base.MeasureChildren(innerW, innerH);
            // Children placed below or beside others extend the content.
            Width = innerW + PaddingLeft + PaddingRight;
            Height = innerH + PaddingTop + PaddingBottom;
            int w = 0, h = 0;
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
            {
                var (x, y) = Position(c, innerW, innerH);
                c.Left = x; c.Top = y; c.Width = c.MeasuredWidth; c.Height = c.MeasuredHeight;
                var m = c.LayoutParameters as MarginLayoutParams;
                w = Math.Max(w, x - PaddingLeft + c.MeasuredWidth + (m?.RightMargin ?? 0));
                h = Math.Max(h, y - PaddingTop + c.MeasuredHeight + (m?.BottomMargin ?? 0));
            }
            return (Math.Max(w, size.w), Math.Max(h, size.h));
        }

        (int x, int y) Position(View c, int innerW, int innerH)
        {
            var lp = c.LayoutParameters as LayoutParams;
            var m = c.LayoutParameters as MarginLayoutParams;
            int x = PaddingLeft + (m?.LeftMargin ?? 0), y = PaddingTop + (m?.TopMargin ?? 0);
            if (lp == null) return (x, y);
            View Anchor(LayoutRules r) => lp.Rules.TryGetValue(r, out var id) && id > 0 ? Children.FirstOrDefault(o => o.Id == id) : null;
            bool Has(LayoutRules r) => lp.Rules.ContainsKey(r);
            if (Has(LayoutRules.CenterInParent) || Has(LayoutRules.CenterHorizontal)) x = PaddingLeft + (innerW - c.MeasuredWidth) / 2;
            if (Has(LayoutRules.CenterInParent) || Has(LayoutRules.CenterVertical)) y = PaddingTop + (innerH - c.MeasuredHeight) / 2;
            if (Has(LayoutRules.AlignParentRight)) x = PaddingLeft + innerW - c.MeasuredWidth - (m?.RightMargin ?? 0);
            if (Has(LayoutRules.AlignParentBottom)) y = PaddingTop + innerH - c.MeasuredHeight - (m?.BottomMargin ?? 0);
            var a = Anchor(LayoutRules.RightOf); if (a != null) x = a.Left + a.Width + (m?.LeftMargin ?? 0);
            a = Anchor(LayoutRules.LeftOf); if (a != null) x = a.Left - c.MeasuredWidth - (m?.RightMargin ?? 0);
            a = Anchor(LayoutRules.Below); if (a != null) y = a.Top + a.Height + (m?.TopMargin ?? 0);
            a = Anchor(LayoutRules.Above); if (a != null) y = a.Top - c.MeasuredHeight - (m?.BottomMargin ?? 0);
            a = Anchor(LayoutRules.AlignLeft); if (a != null) x = a.Left;
            a = Anchor(LayoutRules.AlignTop); if (a != null) y = a.Top;
            a = Anchor(LayoutRules.AlignRight); if (a != null) x = a.Left + a.Width - c.MeasuredWidth;
            a = Anchor(LayoutRules.AlignBottom); if (a != null) y = a.Top + a.Height - c.MeasuredHeight;
            return (x, y);
        }

        internal override void ArrangeChildrenInternal()
        {
            int innerW = Width - PaddingLeft - PaddingRight, innerH = Height - PaddingTop - PaddingBottom;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var (x, y) = Position(c, innerW, innerH);
                Host.Place(c, x, y);
            }
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            internal readonly Dictionary<LayoutRules, int> Rules = new Dictionary<LayoutRules, int>();
            public void AddRule(LayoutRules verb) => Rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => Rules.Remove(verb);
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override (int w, int h) MeasureChildren(int innerW, int innerH) => base.MeasureChildren(innerW, 1 << 20);

        public void ScrollTo(int x, int y) { }
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public enum FocusSearchDirection { Up = 33, Down = 130 }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        /// <summary>The drawable's resource name, when the image came from a resource.</summary>
        internal string ImageName { get; private set; }
        internal Bitmap ImageBitmap { get; private set; }
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) { ImageName = Resources.NameOf(resId) ?? resId.ToString(); ImageBitmap = null; Drawable = null; }
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageName = null; Drawable = null; }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            Drawable = drawable; ImageBitmap = null;
            ImageName = drawable != null && Resources.DrawableNames.TryGetValue(drawable, out var n) ? n : drawable == null ? null : "drawable";
        }
        public void SetScaleType(ScaleType scaleType) { }
        public void SetColorFilter(Color color) { }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            var src = a.Get("src") ?? a.Get("srcCompat");
            if (src != null) ImageName = src.Substring(src.IndexOf('/') + 1);
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH)
        {
            if (ImageBitmap != null) return (Math.Min(ImageBitmap.Width, maxW), Math.Min(ImageBitmap.Height, maxH));
            int s = (int)(24 * 2.625f);
            return (Math.Min(s, maxW), Math.Min(s, maxH));
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Center = new ScaleType(), CenterCrop = new ScaleType(), CenterInside = new ScaleType(),
                FitCenter = new ScaleType(), FitXy = new ScaleType(), Matrix = new ScaleType();
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;

        internal override (int w, int h) ContentSize(int maxW, int maxH) => (Math.Min(126, maxW), Math.Min(126, maxH));
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public partial class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { text = context.Resources.GetString(resId) };

        public void SetText(string s) => text = s;
        public void Show() => Host.Print("toast: " + text);
        public void Cancel() { }
    }

    public partial class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal IMenuItem MenuItem { get; set; }
        public string Query { get; private set; } = "";
        public string QueryHint { get; private set; }
        public bool Iconified { get; set; } = true;
        public bool IconifiedByDefault { get; private set; } = true;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public void SetQueryHint(string hint) => QueryHint = hint;
        public void SetIconifiedByDefault(bool iconified) { IconifiedByDefault = iconified; Iconified = iconified; }
        public void SetSearchableInfo(Android.App.SearchableInfo searchable) { }
        public void SetSubmitButtonEnabled(bool enabled) { }

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, Query));
            if (submit)
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, Query));
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
    }
}
