// Stand-in for Android.Text of Mono.Android: input types and text-change event arguments.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
        }

        /// <summary>The text (its ToString() is the text, as with Java's CharSequence).</summary>
        public IEnumerable<char> Text { get; }
    }
}
