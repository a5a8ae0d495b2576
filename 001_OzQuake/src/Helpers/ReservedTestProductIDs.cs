/*
 * Reserved Google Play test product ids that give a fixed purchased, canceled, refunded or
 * unavailable response.
 */
using Android.App;
using Android.Content;
using Plugin.InAppBilling;

namespace OzQuake.Helpers
{
	public static class ReservedTestProductIDs
	{
		public const string Purchased = "android.test.purchased";
		public const string Canceled = "android.test.canceled";
		public const string Refunded = "android.test.refunded";
		public const string Unavailable = "android.test.item_unavailable";
	}
}
