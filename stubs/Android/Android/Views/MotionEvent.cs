// Stand-in for Android.Views.MotionEvent, KeyEvent and their enums of Mono.Android.
using System;

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Mask = 255,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        float x, y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, RawX = x, RawY = y, MetaState = metaState };
        }

        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public MotionEventActions Action { get; set; }
        public MetaKeyStates MetaState { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        public float GetX() => x;
        public float GetY() => y;

        public void OffsetLocation(float deltaX, float deltaY)
        {
            x += deltaX;
            y += deltaY;
        }

        /// <summary>
        /// Recycle does nothing in this stub, unlike Android, where it hands the event back to a
        /// shared pool so that it must not be used afterwards; here the event stays usable after
        /// it.
        /// </summary>
        public void Recycle() { }

        /// <summary>The screen position of the touch (the device sets it; Obtain takes the given x, y).</summary>
        internal void SetRaw(float rawX, float rawY)
        {
            RawX = rawX;
            RawY = rawY;
        }
    }

    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
    }

    [Flags]
    public enum ShowAsAction
    {
        IfRoom = 1,
        Always = 2,
        CollapseActionView = 8,
    }

    /// <summary>A context with a theme; Activity's base.</summary>
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    /// <summary>The keyboard: the device has none on screen, so hiding and showing only answer.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
