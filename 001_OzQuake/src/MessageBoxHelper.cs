/*
 * Shows an alert dialog with a title, a message and one of three button layouts, and reports the
 * choice through a callback. The callback gets true for OK or Yes and false for Cancel or No. The
 * two shorter overloads show an OK-only dialog and discard the result.
 */
using System;
using Android.App;
using Android.Content;

namespace OzQuake
{
    public static class MessageBoxHelper
    {
        public static void Show(Context context, Action<bool> callback, string messageBoxText, string caption, MessageBoxButton buttonType)
        {
            var dialog = new AlertDialog.Builder(context);
            dialog.SetTitle(caption);
            dialog.SetMessage(messageBoxText);

            // Any other MessageBoxButton value adds no buttons, so the callback is never invoked
            // for it.
            switch(buttonType)
            {
                case MessageBoxButton.OK:
                    dialog.SetPositiveButton(Resource.String.ok, (sender, e) => callback(true));
                    break;
                case MessageBoxButton.OKCancel:
                    dialog.SetPositiveButton(Resource.String.ok, (sender, e) => callback(true));
                    dialog.SetNegativeButton(Resource.String.cancel, (sender, e) => callback(false));
                    break;
                case MessageBoxButton.YesNo:
                    dialog.SetPositiveButton(Resource.String.yes, (sender, e) => callback(true));
                    dialog.SetNegativeButton(Resource.String.no, (sender, e) => callback(false));
                    break;
            }

            dialog.Show();
        }

        public static void Show(Context context, string messageBoxText)
        {
            Show(context, b => { }, messageBoxText, "", MessageBoxButton.OK);
        }

        public static void Show(Context context, string messageBoxText, string caption)
        {
            Show(context, b => { }, messageBoxText, caption, MessageBoxButton.OK);
        }
    }
}
