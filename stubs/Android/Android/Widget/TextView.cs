// Stand-in for Android.Widget's text widgets of Mono.Android: TextView, EditText, Button, CheckedTextView, CompoundButton,
// CheckBox, RadioButton, RadioGroup. They keep their text and state; no text is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface ICheckable
    {
        bool Checked { get; set; }
    }

    public partial class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string text = "";
        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Hint { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14 * 2.625f;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public int MaxLines { get; set; } = int.MaxValue;
        public Paint Paint { get; } = new Paint();

        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetSingleLine() => MaxLines = 1;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            if (a.Get("text") != null) text = Resources.Instance.ResolveText(a.Get("text"));
            if (a.Get("hint") != null) Hint = Resources.Instance.ResolveText(a.Get("hint"));
            if (a.Get("textSize") != null) TextSize = AndroidHost.Host.Px(a.Get("textSize"), (int)TextSize);
            if (a.Get("singleLine") == "true" || a.Get("maxLines") == "1" || a.Get("lines") == "1") MaxLines = 1;
            if (a.Get("gravity") != null) Gravity = AndroidHost.Host.ParseGravity(a.Get("gravity"));
            if (a.Get("textColor") != null)
            {
                // A color value that fails to parse is dropped and leaves the current color,
                // whereas Android's inflater fails on it.
                try { CurrentTextColor = Resources.Instance.ParseColor(a.Get("textColor")); } catch (Exception) { }
            }
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH)
        {
            var shown = string.IsNullOrEmpty(text) ? Hint ?? "" : text;
            float charW = TextSize * 0.5f, lineH = TextSize * 1.25f;
            int lines = 0, widest = 0;
            foreach (var line in shown.Split('\n'))
            {
                int w = (int)Math.Ceiling(line.Length * charW);
                widest = Math.Max(widest, w);
                lines += maxW > 0 && w > maxW ? (int)Math.Ceiling(w / (double)maxW) : 1;
            }
            lines = Math.Min(lines, MaxLines);
            return (Math.Min(widest, maxW > 0 ? maxW : widest), (int)Math.Ceiling(lines * lineH));
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }

        internal override (int w, int h) ContentSize(int maxW, int maxH)
        {
            var s = base.ContentSize(maxW, maxH);
            return (Math.Max(s.w, (int)(100 * 2.625f)), Math.Max(s.h, (int)(48 * 2.625f) - PaddingTop - PaddingBottom));
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }

        internal override (int w, int h) ContentSize(int maxW, int maxH)
        {
            var s = base.ContentSize(maxW, maxH);
            return (Math.Max(s.w, (int)(64 * 2.625f)), Math.Max(s.h, (int)(48 * 2.625f)));
        }
    }

    public partial class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked { get; set; }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            Checked = a.Get("checked") == "true";
        }
    }

    public partial class CompoundButton : Button, ICheckable
    {
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        bool isChecked;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this, value);
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            isChecked = a.Get("checked") == "true";
        }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }
    }

    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal void ChildChecked(CompoundButton b, bool isChecked)
        {
            if (!isChecked) return;
            foreach (var c in Children)
                if (c != b && c is RadioButton r && r.Checked) r.Checked = false;
            SetChecked(b.Id);
        }

        void SetChecked(int id)
        {
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams lp)
        {
            base.AddView(child, index, lp);
            // Unlike Android's RadioGroup, which unchecks the previously checked button and raises
            // CheckedChange when a checked RadioButton is added, this stub only records the id.
            if (child is RadioButton r && r.Checked) CheckedRadioButtonId = r.Id;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }
}
