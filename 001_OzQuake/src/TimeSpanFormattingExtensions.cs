using System;

namespace OzQuake
{
    /// <summary>
    /// Relative-time texts such as "3 hours ago". TimeSpanFormattingExtensionsHelper.InitStrings sets
    /// the texts; each unit holds singular, plural and second plural, in that order.
    /// </summary>
    public static class TimeSpanFormattingExtensions
    {
        public static string AgoText = "ago";
        public static string[] DayText = { "day", "days", "days" };
        public static string[] HourText = { "hour", "hours", "hours" };
        public static string[] MinuteText = { "minute", "minutes", "minutes" };
        public static string[] SecondText = { "second", "seconds", "seconds" };

        /// <summary>
        /// The largest whole unit of the span, e.g. "3 hours ago"; a future time counts as its distance from now.
        /// </summary>
        public static string ToReadableString(this TimeSpan span)
        {
            span = span.Duration();
            if (span.TotalDays >= 1)
                return Format((int)span.TotalDays, DayText);
            if (span.TotalHours >= 1)
                return Format((int)span.TotalHours, HourText);
            if (span.TotalMinutes >= 1)
                return Format((int)span.TotalMinutes, MinuteText);
            return Format((int)span.TotalSeconds, SecondText);
        }

        static string Format(int count, string[] forms)
        {
            return (count + " " + forms[FormIndex(count, forms)] + " " + AgoText).Trim();
        }

        /// <summary>
        /// Slavic rule: 1, 21, 31... singular; 2-4, 22-24... plural; else second plural. A language whose
        /// two plurals are the same text (English) takes the singular for 1 only.
        /// </summary>
        static int FormIndex(int count, string[] forms)
        {
            int lastDigit = count % 10, lastTwo = count % 100;
            if (forms[1] == forms[2])
                return count == 1 ? 0 : 1;
            if (lastDigit == 1 && lastTwo != 11)
                return 0;
            if (lastDigit >= 2 && lastDigit <= 4 && (lastTwo < 12 || lastTwo > 14))
                return 1;
            return 2;
        }
    }
}
