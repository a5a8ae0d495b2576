using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BrilaVan.Utils;
using Uri = Android.Net.Uri;

namespace com.brilavan.utils
{
    /// <summary>
    /// Shows the maker's message for this app, when the marketing service has one.
    /// </summary>
    public static class NagMessageHelper
    {
        const string NagMessageUrl = "https://marketing.brilavan.example/api/nagmessage/";

        class NagMessage
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public string Url { get; set; }
        }

        /// <summary>
        /// Fetches off the UI thread and shows the message in a dialog on it; a message with a Url gets
        /// a button that opens it. No message, or a failed fetch, shows nothing.
        /// </summary>
        public static async void ShowNagMessageIfAvailable(string appId, Activity activity)
        {
            NagMessage message = null;
            try
            {
                message = await Task.Run(() => RestWebService.GetDataAsync<NagMessage>(new System.Uri(NagMessageUrl + appId)));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("ShowNagMessageIfAvailable failed with error: " + ex.Message);
            }

            if (message == null || string.IsNullOrEmpty(message.Message) || activity == null || activity.IsFinishing)
                return;

            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(message.Title);
            builder.SetMessage(message.Message);
            if (string.IsNullOrEmpty(message.Url))
            {
                builder.SetPositiveButton(OzQuake.Resource.String.ok, (sender, e) => { });
            }
            else
            {
                builder.SetPositiveButton(OzQuake.Resource.String.ok, (sender, e) => activity.StartActivity(new Intent(Intent.ActionView, Uri.Parse(message.Url))));
                builder.SetNegativeButton(OzQuake.Resource.String.cancel, (sender, e) => { });
            }
            builder.Show();
        }
    }
}
