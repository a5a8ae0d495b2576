/*
 * A screen with buttons for rating the app, sending feedback, and following on Facebook and
 * Twitter. Each button is wired only if the layout contains it. Each handler first tries the
 * native app or store link and falls back to a web address if that fails, then logs an analytics
 * event. OpenUrl and GetFacebookIntent are static so other screens can reuse them.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Flurry.Analytics;
using com.brilavan.utils;
using QuakeXamarin.Core;
using Uri = Android.Net.Uri;

namespace OzQuake
{
	public class StayInTouchFragment : Fragment
	{

        public StayInTouchFragment()
        {
            RetainInstance = true;
        }

        const string TwitterUrl = "twitter://user?screen_name=samplestudio";
		const string WebTwitterUrl = "http://www.twitter.com/samplestudio";
		const string FacebookUrl = "fb://profile/100000000000000";
		const string WebFacebookUrl = "http://www.facebook.com/100000000000000";

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

            base.OnCreateView(inflater, container, savedInstanceState);

            Activity.Title = Resources.GetString(Resource.String.stay_in_touch);
			HasOptionsMenu = true;

			var view = inflater.Inflate(Resource.Layout.StayInTouch, null);

			// rating
			var btnRate = view.FindViewById<Button>(Resource.Id.btnRate);
			if (btnRate != null) 
			{
                btnRate.Click += (sender, e) => 
				{

					try
					{
						// The market: link needs a store app; without one, StartActivity throws
						// ActivityNotFoundException and the https store page opens instead.
						// OpenUrl logs its own event, so a rating tap logs two events.
						OpenUrl("market://details?id=" + MyApplication.AppContext.PackageName, Activity);
					}
					catch (ActivityNotFoundException)
					{
						OpenUrl("https://play.google.com/store/apps/details?id=" + MyApplication.AppContext.PackageName, Activity);
					}
					FlurryAgent.LogEvent ("Opened Google Play to rate");
				};
			}

			// feedback
			var btnFeedback = view.FindViewById<Button>(Resource.Id.btnFeedback);
			if (btnFeedback != null)
			{
				btnFeedback.Click += (sender, e) =>
				{
					EmailHelper.CreateFeedbackEmail(Activity);
					FlurryAgent.LogEvent ("Created Feedback Email");
				};
			}


			// facebook
			var btnFacebook = view.FindViewById<Button>(Resource.Id.btnFacebook);
			if (btnFacebook != null)
			{
				btnFacebook.Click += (sender, e) =>
				{
					var fbIntent = GetFacebookIntent();
					Activity.StartActivity(fbIntent);
					FlurryAgent.LogEvent ("Like us on Facebook");
				};
			}


			// twitter
			var btnTwitter = view.FindViewById<Button>(Resource.Id.btnTwitter);
			if (btnTwitter != null)
			{
				btnTwitter.Click += (sender, e) =>
				{
					// Any exception from starting the app link, not only a missing handler,
					// switches to the web profile.
					try
					{
						var twitterApp = new Intent(Intent.ActionView, Uri.Parse(TwitterUrl));
						StartActivity(twitterApp);
					}
					catch (Exception)
					{
						StartActivity(new Intent(Intent.ActionView, Uri.Parse(WebTwitterUrl)));
					}
					FlurryAgent.LogEvent ("Follow us on Twitter");
				};
			}

			return view;

		}

		public static void OpenUrl(string url, Android.App.Activity context)
		{
			// A null or empty address is ignored silently, and nothing is logged.
			if (string.IsNullOrEmpty (url)) 
			{
				return;
			}

			var uri = Uri.Parse (url);
			var intent = new Intent(Intent.ActionView, uri);
			context.StartActivity(intent);

			FlurryAgent.LogEvent ("Opened web browser");
		}

		public static Intent GetFacebookIntent()
		{
			Intent fbIntent = null;
			try
			{
				// Used only as a probe: GetPackageInfo throws when the Facebook app is not
				// installed, and the catch then selects the web profile address.
				MyApplication.AppContext.PackageManager.GetPackageInfo("com.facebook.katana", 0);
				fbIntent = new Intent(Intent.ActionView, Uri.Parse(FacebookUrl));
			}
			catch (Exception)
			{
				fbIntent = new Intent(Intent.ActionView, Uri.Parse(WebFacebookUrl));
			}
			return fbIntent;
		}
	}
}
