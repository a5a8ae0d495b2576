// Stand-in for Android.Views.View of Mono.Android: a view with id, tag, visibility, parent, events, touch dispatch and a
// simple layout pass (positions and sizes from layout attributes; nothing is drawn).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.OS;
using AndroidHost;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum LayerType
    {
        Software = 1,
    }

    public enum ScrollbarStyles
    {
        OutsideOverlay = 33554432,
    }

    public enum MeasureSpecMode
    {
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            Attributes = attrs as XmlAttributeSet;
        }

        /// <summary>The layout attributes the view was inflated from (null when made in code).</summary>
        internal XmlAttributeSet Attributes { get; set; }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public string ContentDescription { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool ScrollbarFadingEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public LayerType LayerType { get; private set; }
        /// <summary>
        /// Every attached view in this stub gives the one static token below, across all windows,
        /// while on Android the token belongs to the window the view is attached to.
        /// </summary>
        public IBinder WindowToken => IsAttachedToWindow ? windowToken : null;
        static readonly IBinder windowToken = new Android.OS.Binder();

        ViewStates visibility = ViewStates.Visible;
        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        /// <summary>
        /// The paint is ignored in this stub; on Android it sets how the layer is composited.
        /// </summary>
        public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

        // ---- geometry ----
        public int Left { get; internal set; }
        public int Top { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public float GetX() => Left + TranslationX;
        public float GetY() => Top + TranslationY;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        public void GetLocationOnScreen(int[] location)
        {
            float x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.GetX();
                y += v.GetY();
            }
            location[0] = (int)x;
            location[1] = (int)y;
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        /// <summary>Android's default: the sizes of the specs.</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        internal void RunOnMeasure(int w, int h)
        {
            MeasuredWidth = w;
            MeasuredHeight = h;
            OnMeasure(MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly));
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }

        // ---- tree ----
        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p) v = p;
                return v;
            }
        }

        internal bool IsAttachedToWindow => Host.IsInWindow(this);

        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return Host.IsOnScreen(this);
            }
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        internal virtual View FindViewTraversal(int id) => id == Id && id != NoId ? this : null;

        // ---- background ----
        Android.Graphics.Drawables.Drawable background;
        public Android.Graphics.Drawables.Drawable Background
        {
            get => background;
            set { background = value; BackgroundColor = null; }
        }

        /// <summary>The colour set by SetBackgroundColor, if that was the last background set.</summary>
        internal Color? BackgroundColor { get; private set; }

        /// <summary>
        /// Android stores a ColorDrawable as the background, so Background returns it; this stub
        /// clears Background to null and keeps the colour only in BackgroundColor.
        /// </summary>
        public virtual void SetBackgroundColor(Color color)
        {
            background = null;
            BackgroundColor = color;
        }

        // ---- events ----
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        internal bool HasClickHandler => Click != null;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public virtual bool PerformClick()
        {
            bool handled = false;
            if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        /// <summary>A touch event: the Touch handlers first (Handled stops it), then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (!Enabled) return Clickable || HasClickHandler;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || HasClickHandler || LongClickable;
            // Here an Up alone clicks an enabled clickable view, whatever came before it; Android
            // clicks only when a matching Down first pressed the view.
            if (clickable && Enabled && (e.Action & MotionEventActions.Mask) == MotionEventActions.Up)
                PerformClick();
            return clickable;
        }

        /// <summary>The device's pull-to-refresh gesture on this view (a pull-to-refresh view raises its refresh event).</summary>
        public virtual void OnDeviceRefresh()
        {
        }

        /// <summary>
        /// Gives only the type name and the id's name, for example "Button{ok}", where Android's
        /// text also carries the hash code, flags and bounds.
        /// </summary>
        public override string ToString() => GetType().Name + (Id != NoId ? "{" + Host.IdName(Id) + "}" : "");
    }
}
