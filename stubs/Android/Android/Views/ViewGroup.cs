// Stand-in for Android.Views.ViewGroup of Mono.Android: children, layout parameters and touch dispatch to the child hit.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public partial class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual int ChildCount => Children.Count;

        public virtual View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public virtual void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = lp ?? child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.Parent = this;
            // Any index outside 0 to Count appends the child in this stub; on Android only -1 or
            // the count does, and a larger index throws IndexOutOfBoundsException.
            if (index < 0 || index > Children.Count) Children.Add(child);
            else Children.Insert(index, child);
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public virtual void RemoveView(View child)
        {
            if (Children.Remove(child))
                child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id && id != NoId) return this;
            foreach (var c in Children.ToList())
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>Gives the event to the topmost visible child under it (in the child's coordinates), else handles it itself.</summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (!OnInterceptTouchEvent(ev))
            {
                // Each event is hit-tested again on its own here, so a Move or Up goes to
                // whichever child now lies under it; Android keeps sending the rest of a gesture
                // to the child that took its Down.
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    var c = Children[i];
                    if (c.Visibility != ViewStates.Visible) continue;
                    float x = ev.GetX() - c.GetX(), y = ev.GetY() - c.GetY();
                    if (x < 0 || y < 0 || x >= c.Width || y >= c.Height) continue;
                    ev.OffsetLocation(-c.GetX(), -c.GetY());
                    bool handled = c.DispatchTouchEvent(ev);
                    ev.OffsetLocation(c.GetX(), c.GetY());
                    if (handled) return true;
                }
            }
            return base.DispatchTouchEvent(ev);
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }
}
