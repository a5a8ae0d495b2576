// Stand-in for Android.Content.ActivityNotFoundException: no installed app handles an intent.
using System;

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
