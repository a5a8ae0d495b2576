/*
 * Shows a share chooser for the current map and waits for its outcome. Share starts a map snapshot
 * and offers Email, SMS or More. It then checks the static SharingResult every 100 ms until a
 * cancel sets it to false or OnActivityResult sets it to true. ScreenShot holds a file path and a
 * success flag. The OK handler waits in 10 ms steps until ScreenShot is set, and the chosen sender
 * attaches the file only when the flag is true.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Runtime;
using Android.OS;
using Android.Widget;
namespace OzQuake.Helpers
{
	public class ShareHelperAndroid
	{
		public static Tuple<string, bool> ScreenShot = null;
		public static bool? SharingResult;

		static AlertDialog Dialog;

		public static async Task<bool> Share(string message, string title="Share")
		{
			// If dialog is displaying, return false
			if (Dialog != null)
				return false;

			// Init
			ScreenShot = null;
			// Both values are reset so the waiting loops below act on this call's snapshot and
			// outcome, not on an earlier one.
			SharingResult = null;

			// Screen shot
			MapFragment.Map.Snapshot(new SnapshotReadyCallback());

			// Create choices dlg
			var builder = new AlertDialog.Builder(HomeView.Instance);
			builder.SetTitle(Resource.String.share_via);
			builder.SetSingleChoiceItems(new String[] { "Email", "SMS", "More..." }, 0, (s, e) => { });
			builder.SetNegativeButton(Resource.String.Cancel, (ss, ee) =>
			{
				SharingResult = false;
				Dialog?.Dismiss();
				Dialog = null;
			});
			builder.SetPositiveButton(Resource.String.OKay, async (ss, ee) =>
			{
				var alertDialog = ss as AlertDialog;
				var position = alertDialog.ListView.CheckedItemPosition;

				// Dialog is cleared before the await, so a new Share can start while the sender
				// app is open.
				Dialog = null;

				// Wait if still acquiring screen shot
				while (ScreenShot == null)
					await Task.Delay(10);

				// Position 0 is Email, 1 is SMS and 2 is More. These match the request codes 0, 1
				// and 2 that the senders pass to StartActivityForResult.
				switch (position)
				{
					// Email
					case 0:
						ShareViaEmail(message);
						break;
					case 1:
						ShareViaSMS(message);
						break;
					// More...
					case 2:
                        ClassicShare(message, title);
						break;
				}
				return;
			});

			// Show the choices dlg
			Dialog = builder.Show();
			// Back or a touch outside cancels the choice
			Dialog.CancelEvent += (s, e) =>
			{
				SharingResult = false;
				Dialog = null;
			};

			// Wait if not
			while (SharingResult == null)
			{
				await Task.Delay(100);
			}

			// The cast cannot fail, because the loop exits only once SharingResult has a value.
			return (bool) SharingResult;
		}

        private static void ClassicShare(string message, string title)
        {
            Intent sharingIntent = new Intent(Android.Content.Intent.ActionSend);
            sharingIntent.SetType("text/plain");
            sharingIntent.PutExtra(Android.Content.Intent.ExtraSubject, "EQ+");
            sharingIntent.PutExtra(Android.Content.Intent.ExtraText, message);
            if (ScreenShot?.Item2 == true)
                sharingIntent.PutExtra(Android.Content.Intent.ExtraStream, Android.Net.Uri.Parse("file://" + ScreenShot.Item1));

            HomeView.Instance.StartActivityForResult(Android.Content.Intent.CreateChooser(sharingIntent, ""), 2);
        }

        private static void ShareViaSMS(string message)
        {
            Intent smsIntent = new Intent(Android.Content.Intent.ActionView);
            smsIntent.PutExtra("sms_body", message);
            smsIntent.SetType("vnd.android-dir/mms-sms");

            HomeView.Instance.StartActivityForResult(smsIntent, 1);
        }

        private static void ShareViaEmail(string message)
        {
            Intent sharingIntent = new Intent(Intent.ActionSendto);
            sharingIntent.SetType("message/rfc822");
            sharingIntent.PutExtra(Android.Content.Intent.ExtraSubject, "EQ+");
            sharingIntent.PutExtra(Android.Content.Intent.ExtraText, message);
            sharingIntent.SetData(Android.Net.Uri.Parse("mailto:"));
            if (ScreenShot?.Item2 == true)
                sharingIntent.PutExtra(Android.Content.Intent.ExtraStream, Android.Net.Uri.Parse("file://" + ScreenShot.Item1));

            HomeView.Instance.StartActivityForResult(Android.Content.Intent.CreateChooser(sharingIntent, "Send email..."), 0);
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Any request code or result counts as shared, including a cancel inside the email or
			// SMS app.
			SharingResult = true;
		}
	}
}
