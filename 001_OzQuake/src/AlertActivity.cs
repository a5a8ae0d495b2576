/*
 * Shows and edits the alert thresholds of one saved place, held in the static SelectedPlace, which
 * must be assigned before the activity starts. OnCreate waits for billing setup, builds the dialog
 * choice lists, then wires the delete and test buttons and the two threshold views. Each dialog's
 * Ok handler writes the chosen value into SelectedPlace, calls MyPlace.Save and refreshes its
 * label. Billing is released in OnDestroy, and purchase results are passed on to the billing
 * helper.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Flurry.Analytics;
using Android.Runtime;
using Android.Preferences;
using OzQuake.Helpers;
using AndroidHUD;
using System.Linq;
using Android.Views;

namespace OzQuake
{
    [Android.App.Activity(Label = "@string/alert", ParentActivity = typeof(SettingsActivity))]
    [Android.App.MetaData("android.support.PARENT_ACTIVITY", Value = "OzQuake.SettingsActivity")]
    public class AlertActivity : BaseActivity
    {
		private string[] magnitude_strings;
		private string[] distance_strings;
		private List<int> distance_values;

		/// <summary>
		/// Set by the caller before this activity starts; OnCreate dereferences it at once, and
		/// every handler here reads and changes this same instance.
		/// </summary>
		public static MyPlace SelectedPlace;

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.alert;
			}
		}

		/// <summary>
		/// Converts to miles first when that unit is active, so the zero check and the number shown
		/// are in display units; e.g. 500 in kilometre mode gives "500", the kilometre text and the
		/// near text, while 0 gives the any-distance text.
		/// </summary>
		public static string GetDistanceText(int distance)
		{
			string unitText = Application.Context.Resources.GetString(Resource.String.KilometersText);
			if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
			{
				unitText = Application.Context.Resources.GetString(Resource.String.MilesText);
				distance = QuakeInfo.ConvertKilometersToMiles(distance);
			}

			if (distance == 0)
			{
				return Application.Context.Resources.GetString(Resource.String.AnyDistance);
			}

			return $"{distance} {unitText} {Application.Context.Resources.GetString(Resource.String.near)}";
		}

		/// <summary>
		/// Because of the await, everything after billing setup, including the click handlers and
		/// the initial labels, runs only once the setup task completes.
		/// </summary>
		protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

			Action act = () => { };
			await InAppBillingHelper.StartSetupAsync(this, act);

			// Parallel to distance_strings: index i of one matches index i of the other, so a
			// dialog position maps straight to a stored kilometre value.
			distance_values = new List<int> { 0, 100, 500, 1000, 4000, 10000 };

			distance_strings = new string[6] { Application.Context.Resources.GetString(Resource.String.AnyDistance), GetDistanceText(100), GetDistanceText(500), GetDistanceText(1000),GetDistanceText(4000),GetDistanceText(10000) };
			// Eight entries for magnitudes 1 to 8; position i stands for magnitude i+1.
			magnitude_strings = new string[8];
			for (int i = 0; i < 8; i++)
			{ 
				magnitude_strings[i] = (i+1).ToString() + " " + Application.Context.Resources.GetString(Resource.String.MinMag);
			}

			if (!string.IsNullOrEmpty(SelectedPlace.Name))
			{
				Title = SelectedPlace.Name;
			}

			FindViewById<Button>(Resource.Id.delete_button).Click += (a, b) =>
            {
                FlurryAgent.LogEvent("Deleted My Place from Alert screen");
				MyPlace.RemoveMyPlace(SelectedPlace);
                Finish();
            };

            FindViewById<Button>(Resource.Id.testButton).Click += async (a, b) =>
            {
                FlurryAgent.LogEvent("Test Notification");
                await ServiceRepository.SendTestNotification(HomeView.RegistrationId, "default", false);
            };

			UpdateMagnitudeAndDistance();
        }

		private void UpdateMagnitudeAndDistance()
		{
			// With no stored magnitude the label shows 1, which matches the dialog's default
			// position 0.
			int magnitude = SelectedPlace.Magnitude ?? 1;
			TextView magnitudeView = FindViewById<TextView>(Resource.Id.placeMagnitudeTextView);
			magnitudeView.Text = magnitude.ToString() + " " + Resources.GetString(Resource.String.MinMag);
			magnitudeView.Click += (sender, e) =>
			{
				AlertDialog.Builder magnitudeDialog = new AlertDialog.Builder(this);
				magnitudeDialog.SetTitle(Resource.String.Magnitude);
				int magnitudeCheckedItem = 0;
				if (SelectedPlace.Magnitude.HasValue)
				{
					// Positions 0 to 7 cover magnitudes 1 to 8, so a stored magnitude of 4 checks
					// position 3.
					magnitudeCheckedItem = SelectedPlace.Magnitude.Value-1;
				}

				magnitudeDialog.SetSingleChoiceItems(magnitude_strings, magnitudeCheckedItem, (s, ev) => { });
				magnitudeDialog.SetPositiveButton(Resource.String.Ok, (ss, ee) =>
				{
					// The checked row is read from the dialog's list here because the item-click
					// handler does nothing; position 3 is stored as magnitude 4.
					int selectedPosition = ((ss as AlertDialog).ListView).CheckedItemPosition;
					SelectedPlace.Magnitude = selectedPosition+1;
					MyPlace.Save();
					magnitudeView.Text = SelectedPlace.Magnitude.ToString() + " " + Application.Context.Resources.GetString(Resource.String.MinMag);
				});
				magnitudeDialog.Show();
			};

			// A missing distance is shown as 100, and the dialog below likewise checks position 1,
			// which holds 100 in distance_values.
			int distance = SelectedPlace.Distance ?? 100;

			TextView distanceView = FindViewById<TextView>(Resource.Id.placeDistanceTextView);
			distanceView.Text = GetDistanceText(distance);
			distanceView.Click += (sender, e) =>
			{
				AlertDialog.Builder DistanceDialog = new AlertDialog.Builder(this);
				DistanceDialog.SetTitle(Resource.String.Distance);
				int distanceCheckedItem = 1;
				// A stored distance outside the fixed list keeps the default position 1; a stored
				// 1000 maps to index 3.
				if (SelectedPlace.Distance.HasValue && distance_values.Contains(SelectedPlace.Distance.Value))
				{
					distanceCheckedItem = distance_values.IndexOf(SelectedPlace.Distance.Value);
				}
				DistanceDialog.SetSingleChoiceItems(distance_strings, distanceCheckedItem, (s, ev) => { });
				DistanceDialog.SetPositiveButton(Resource.String.Ok, (ss, ee) =>
				{
					int selectedPosition = ((ss as AlertDialog).ListView).CheckedItemPosition;
					// Stores the kilometre value rather than the displayed text, so a later unit
					// change only alters how it is shown.
					SelectedPlace.Distance = distance_values[selectedPosition];
					MyPlace.Save();
					distanceView.Text = GetDistanceText(SelectedPlace.Distance.Value);
				});
				DistanceDialog.Show();
			};
		}

		private void OfferPurchase()
		{
			// Opens the purchase flow only on a yes answer.
			Action<bool> response = async (bool flag) =>
			   {
				   if (flag)
				   {
					   await InAppBillingHelper.BuyProductAsync(SettingsActivity.InAppPurchaseAlertProductId, this);
				   }
			   };
			var price = InAppBillingHelper.GetProductLocalizedPrice(SettingsActivity.InAppPurchaseAlertProductId);
			// A known localized price becomes a leading space plus the formatted cost text;
			// otherwise the message's placeholder is filled with an empty or null value.
			if (!string.IsNullOrEmpty(price))
			{
				price = " " + string.Format(Resources.GetString(Resource.String.InAppPurchaseCost), price);
			}
			string title = Resources.GetString(Resource.String.Info);
			string message = Resources.GetString(Resource.String.InAppPurchaseAlertParametersMessage);
			string displayMessage = string.Format(message, price);
			MessageBoxHelper.Show(this, response, displayMessage, title, MessageBoxButton.YesNo);
		}

		protected override void OnDestroy()
		{
			InAppBillingHelper.Disconnect();
			base.OnDestroy();
		}

		protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// The billing helper sees every result; the success event is logged for any Ok result,
			// whatever the request code.
			InAppBillingHelper.OnActivityResult(requestCode, resultCode, data);
			if (resultCode == Result.Ok)
			{
				FlurryAgent.LogEvent("Purchase was successful");
			}
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
		}

		public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return base.OnKeyUp(keyCode, e);
		}
	}
}
