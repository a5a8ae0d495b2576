// Stand-in for AndroidHUD.AndHUD of the AndHUD library: the progress overlay's text is shown (in the screen dump) until
// it is dismissed or its timeout passes.
using System;
using Android.Content;

namespace AndroidHUD
{
    public enum MaskType
    {
        Clear = 2,
        Black = 3
    }

    public partial class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        readonly object gate = new object();
        int shown;

        /// <summary>The text of the overlay on show, null when none is.</summary>
        internal string CurrentStatus { get; private set; }
        internal bool IsShowing { get; private set; }

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black,
            TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
        {
            int token;
            lock (gate)
            {
                IsShowing = true;
                CurrentStatus = status ?? "";
                token = ++shown;
            }
            if (timeout.HasValue)
                AndroidHost.Host.PostDelayed(() => DismissIf(token), (long)timeout.Value.TotalMilliseconds);
        }

        public void Dismiss(Context context = null)
        {
            lock (gate)
            {
                IsShowing = false;
                CurrentStatus = null;
                shown++;
            }
        }

        void DismissIf(int token)
        {
            lock (gate)
            {
                if (token != shown)
                    return;
            }
            Dismiss();
        }
    }
}
