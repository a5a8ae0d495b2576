// Stand-in for Android.Text of Mono.Android: input types and text-change event arguments.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
        NumberFlagDecimal = 8192,
    }

    public interface IEditable : IEnumerable<char>
    {
        int Length();
    }

    internal sealed class Editable : IEditable
    {
        readonly string text;
        public Editable(string text) { this.text = text ?? ""; }
        public int Length() => text.Length;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }

        /// <summary>The text (its ToString() is the text, as with Java's CharSequence).</summary>
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    public static class Html
    {
        public static string FromHtml(string source) => System.Text.RegularExpressions.Regex.Replace(source ?? "", "<[^>]+>", "");
    }
}
