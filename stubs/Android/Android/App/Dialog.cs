// Stand-in for Android.App.Dialog and AlertDialog (with its Builder) of Mono.Android: title, message, a ListView of
// single- or multi-choice items, a custom view, and buttons whose handlers get the dialog as sender. Shown dialogs are
// kept by the host (the topmost is the one the device's gestures reach).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        internal string TitleText { get; private set; }
        internal View ContentView { get; private set; }
        internal bool CancelableFlag = true;
        internal HostFragment OwnerFragment;
        bool created;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        IDialogInterfaceOnDismissListener dismissListener;

        public virtual void SetTitle(string title) => TitleText = title;
        public void SetContentView(View view) => ContentView = view;
        public void SetCancelable(bool flag) => CancelableFlag = flag;
        /// <summary>
        /// The flag is ignored in this stub, unlike Android, where it decides whether a touch
        /// outside the dialog's window cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!created) { created = true; OnCreate(null); }
            IsShowing = true;
            Host.ShowDialog(this);
            OnStart();
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            DismissQuietly();
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void DismissQuietly()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Host.HideDialog(this);
            OnStop();
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public partial class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context) { }

        internal string MessageText { get; private set; }
        internal readonly Dictionary<int, (string text, Action<IDialogInterface, int> click)> Buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();
        internal string[] Items;
        internal ChoiceMode ItemChoice;
        internal Action<IDialogInterface, int> ItemClick;
        internal Action<IDialogInterface, int, bool> MultiClick;

        public ListView ListView { get; internal set; }

        public void SetMessage(string message) => MessageText = message;

        /// <summary>The device's button gesture: the handler (the dialog as sender), then the dialog closes, as on Android.</summary>
        internal void PressButton(int which)
        {
            if (!Buttons.TryGetValue(which, out var b) || b.text == null)
                throw new InvalidOperationException("the dialog has no " + (which == -1 ? "positive" : which == -2 ? "negative" : "neutral") + " button");
            b.click?.Invoke(this, which);
            Dismiss();
        }

        /// <summary>The device's choose gesture: a tap on the row of the dialog's list.</summary>
        internal void ChooseRow(int row)
        {
            if (ListView == null) throw new InvalidOperationException("the dialog has no list");
            var view = ListView.GetChildAt(row) ?? throw new InvalidOperationException("the dialog's list has no row " + row);
            ListView.PerformItemClick(view, row, row);
        }

        internal void BuildList(string[] items, ChoiceMode mode, int checkedItem, bool[] checkedItems)
        {
            Items = items;
            ItemChoice = mode;
            var layout = mode == ChoiceMode.Single ? Android.Resource.Layout.SelectDialogSingleChoice
                : mode == ChoiceMode.Multiple ? Android.Resource.Layout.SelectDialogMultiChoice : Android.Resource.Layout.SelectDialogItem;
            var list = new ListView(Context) { ChoiceMode = mode };
            list.Adapter = new ArrayAdapter(Context, layout, items.Cast<object>());
            if (mode == ChoiceMode.Single && checkedItem >= 0) list.SetItemChecked(checkedItem, true);
            if (mode == ChoiceMode.Multiple && checkedItems != null)
                for (int i = 0; i < checkedItems.Length && i < items.Length; i++)
                    if (checkedItems[i]) list.SetItemChecked(i, true);
            list.ItemClick += (s, e) =>
            {
                if (mode == ChoiceMode.Multiple)
                    MultiClick?.Invoke(this, e.Position, list.IsItemChecked(e.Position));
                else
                {
                    ItemClick?.Invoke(this, e.Position);
                    if (mode == ChoiceMode.None) Dismiss();
                }
            };
            ListView = list;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            View view;
            bool cancelable = true;
            string[] items;
            ChoiceMode mode;
            int checkedItem = -1;
            bool[] checkedItems;
            Action<IDialogInterface, int> itemClick;
            Action<IDialogInterface, int, bool> multiClick;
            readonly Dictionary<int, (string, Action<IDialogInterface, int>)> buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();

            public Builder(Context context) { this.context = context; }

            public Context Context => context;
            string Str(int id) => context.Resources.GetString(id);
            static Action<IDialogInterface, int> H(EventHandler<DialogClickEventArgs> h) => h == null ? null : (d, w) => h(d, new DialogClickEventArgs(w));
            static Action<IDialogInterface, int> L(IDialogInterfaceOnClickListener l) => l == null ? null : (d, w) => l.OnClick(d, w);

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetTitle(int titleId) { title = Str(titleId); return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { SetList(items, ChoiceMode.Single, checkedItem, null); itemClick = H(handler); return this; }
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, IDialogInterfaceOnMultiChoiceClickListener listener)
            {
                SetList(items, ChoiceMode.Multiple, -1, checkedItems);
                multiClick = listener == null ? null : (Action<IDialogInterface, int, bool>)listener.OnClick;
                return this;
            }
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                SetList(items, ChoiceMode.Multiple, -1, checkedItems);
                multiClick = handler == null ? null : (d, w, c) => handler(d, new DialogMultiChoiceClickEventArgs(w, c));
                return this;
            }

            void SetList(string[] items, ChoiceMode mode, int checkedItem, bool[] checkedItems)
            {
                this.items = items; this.mode = mode; this.checkedItem = checkedItem; this.checkedItems = checkedItems;
                itemClick = null; multiClick = null;
            }

            Builder Button(int which, string text, Action<IDialogInterface, int> click)
            {
                if (text == null) buttons.Remove(which);
                else buttons[which] = (text, click);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, H(handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, Str(textId), H(handler));
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(-1, text, L(listener));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, Str(textId), H(handler));
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(-2, text, L(listener));

            internal void Fill(AlertDialog d)
            {
                if (title != null) d.SetTitle(title);
                d.SetMessage(message);
                // Here cancelable is always true, because this Builder has no SetCancelable.
                // Android's AlertDialog.Builder has setCancelable, so there a built dialog can be
                // made non-cancelable.
                d.SetCancelable(cancelable);
                if (view != null) d.SetContentView(view);
                foreach (var b in buttons) d.Buttons[b.Key] = b.Value;
                if (items != null)
                {
                    d.BuildList(items, mode, checkedItem, checkedItems);
                    d.ItemClick = itemClick;
                    d.MultiClick = multiClick;
                }
            }

            public virtual AlertDialog Create()
            {
                var d = new AlertDialog(context);
                Fill(d);
                return d;
            }

            public virtual AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }
}
