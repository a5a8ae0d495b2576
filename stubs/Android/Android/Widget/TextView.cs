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
        void Toggle();
    }

    public partial class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        string text = "";
        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value?.Length ?? 0));
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(text)));
            }
        }

        public string TextFormatted => text;
        public void SetText(int resid) => Text = Context.Resources.GetString(resid);
        public void SetText(string text, BufferType type) => Text = text;
        public void Append(string more) => Text = text + more;

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Hint { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14 * 2.625f;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public int MaxLines { get; set; } = int.MaxValue;
        public bool SingleLine => MaxLines == 1;
        public Paint Paint { get; } = new Paint();

        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.Instance.DisplayMetrics);
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetSingleLine() => MaxLines = 1;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetLines(int lines) => MaxLines = lines;
        public void SetMaxLines(int lines) => MaxLines = lines;
        public void SetHint(int resid) => Hint = Context.Resources.GetString(resid);
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

        public bool OnEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            var e = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, e);
            return e.Handled;
        }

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

        public enum BufferType { Normal, Spannable, Editable }
    }

    public class EditorActionEventArgs : EventArgs
    {
        public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
        public bool Handled { get; set; }
        public Android.Views.InputMethods.ImeAction ActionId { get; }
        public KeyEvent Event { get; }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Focusable = true; }

        public void SetSelection(int index) { }
        public void SelectAll() { }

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
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { Clickable = true; }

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
        public void Toggle() => Checked = !Checked;

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            Checked = a.Get("checked") == "true";
        }
    }

    public partial class CompoundButton : Button, ICheckable
    {
        public CompoundButton(Context context) : base(context) { }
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

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }
    }

    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            var b = FindViewById(id) as RadioButton;
            if (b != null) b.Checked = true;
            else SetChecked(id);
        }

        public void ClearCheck() => SetChecked(-1);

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
            if (child is RadioButton r && r.Checked) CheckedRadioButtonId = r.Id;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }
}
