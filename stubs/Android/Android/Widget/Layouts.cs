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
        /// <summary>
        /// Both style arguments are ignored, unlike Android, which reads the default attributes
        /// from them.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public GravityFlags Gravity { get; set; }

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
                    // The match_parent child is shortened so that the views after it keep their
                    // fixed or wrap_content heights, where Android would let it take all the
                    // remaining room. For example, with innerH 1000, 200 used above, no margins
                    // and a 100-high view after it, it gets 700.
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
                // The margins of weighted children are not taken off the room shared out, as
                // Android does. With 300 left and weights 1 and 2, the shares are 100 and 200 even
                // when those children have margins.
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
            // The main-axis bits of Gravity (for example, Bottom in a vertical layout) are not
            // used here, so the children always start at the padding, where Android would move the
            // whole block.
            int pos = Vertical ? PaddingTop : PaddingLeft;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                var g = (c.LayoutParameters as LayoutParams)?.Gravity ?? 0;
                if (Vertical)
                {
                    int x = PaddingLeft + (m?.LeftMargin ?? 0);
                    // Centring here uses the whole Width and ignores padding and margins, where
                    // Android centres within the padded space and shifts the child by half its
                    // left margin minus its right margin. For example, Width 300 and a child 100
                    // wide give x = 100.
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
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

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
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The height passed in is fixed at 1048576 in place of Android's unspecified mode, so
        /// children are measured against that. Nothing here scrolls the content.
        /// </summary>
        internal override (int w, int h) MeasureChildren(int innerW, int innerH) => base.MeasureChildren(innerW, 1 << 20);
    }

    public partial class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The drawable's resource name, when the image came from a resource.</summary>
        internal string ImageName { get; private set; }
        internal Bitmap ImageBitmap { get; private set; }
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        /// <summary>
        /// Drawable becomes null after a resource is set, where Android returns the loaded
        /// drawable.
        /// </summary>
        public void SetImageResource(int resId) { ImageName = Resources.NameOf(resId) ?? resId.ToString(); ImageBitmap = null; Drawable = null; }
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageName = null; Drawable = null; }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            var src = a.Get("src") ?? a.Get("srcCompat");
            if (src != null) ImageName = src.Substring(src.IndexOf('/') + 1);
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH)
        {
            if (ImageBitmap != null) return (Math.Min(ImageBitmap.Width, maxW), Math.Min(ImageBitmap.Height, maxH));
            // Without a bitmap, the size is fixed at 63 by 63, capped by the limits, whatever the
            // resource is. Android uses the drawable's own size instead.
            int s = (int)(24 * 2.625f);
            return (Math.Min(s, maxW), Math.Min(s, maxH));
        }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;

        internal override (int w, int h) ContentSize(int maxW, int maxH) => (Math.Min(126, maxW), Math.Min(126, maxH));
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
        /// <summary>
        /// The searchable info is ignored here; on Android it configures the hint and voice search.
        /// </summary>
        public void SetSearchableInfo(Android.App.SearchableInfo searchable) { }

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, Query));
            // This stub raises the submit event even for an empty query, which Android's setQuery
            // does not submit.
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
