/*
 * Copies localized unit words from the app's string resources into the static fields of
 * TimeSpanFormattingExtensions. Once this has run, formatted time spans use the device's language;
 * HomeView calls it during OnCreate.
 */
using Android.App;
using Android.Content;

namespace OzQuake
{
    public static class TimeSpanFormattingExtensionsHelper
    {
        public static void InitStrings()
        {
            TimeSpanFormattingExtensions.AgoText = Application.Context.Resources.GetString(Resource.String.ago);
            // Each unit gets three resource strings, in the order day, days, days2; choosing
            // between them is left to TimeSpanFormattingExtensions.
            TimeSpanFormattingExtensions.DayText = new[] { Application.Context.Resources.GetString(Resource.String.day), Application.Context.Resources.GetString(Resource.String.days), Application.Context.Resources.GetString(Resource.String.days2) };
            TimeSpanFormattingExtensions.HourText = new[] { Application.Context.Resources.GetString(Resource.String.hour), Application.Context.Resources.GetString(Resource.String.hours), Application.Context.Resources.GetString(Resource.String.hours2) };
            TimeSpanFormattingExtensions.MinuteText = new[] { Application.Context.Resources.GetString(Resource.String.minute), Application.Context.Resources.GetString(Resource.String.minutes), Application.Context.Resources.GetString(Resource.String.minutes2) };
            TimeSpanFormattingExtensions.SecondText = new[] { Application.Context.Resources.GetString(Resource.String.second), Application.Context.Resources.GetString(Resource.String.seconds), Application.Context.Resources.GetString(Resource.String.seconds2) };
        }
    }
}
