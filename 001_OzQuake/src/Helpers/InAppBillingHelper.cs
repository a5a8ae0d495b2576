using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Plugin.InAppBilling;

namespace OzQuake.Helpers
{
	/// <summary>
	/// Static cache of the product and purchase lists. Each billing call connects and then
	/// disconnects on its own.
	/// </summary>
	class InAppBillingHelper
	{
		static List<InAppBillingProduct> _products;
		static List<InAppBillingPurchase> _purchases;
		static Action<string> _refreshUiAction;

		/// <summary>
		/// Initialize the in app billing, no action need be taken here.
		/// </summary>
		internal static async System.Threading.Tasks.Task StartSetupAsync(Activity context, Action refreshUiAction)
		{
			// The product id passed to the refresh callback is dropped for callers that do not
			// need it.
			await StartSetupAsync(context, (productId) =>
			{
				refreshUiAction?.Invoke();
			});
		}

		/// <summary>
		/// Initialize the in app billing, no action need be taken here.
		/// </summary>
		internal static async System.Threading.Tasks.Task StartSetupAsync(Activity context, Action<string> refreshUiAction)
		{
			// Setup in app billing
            _refreshUiAction = refreshUiAction;
            // Products must load before any purchase, because MakePurchaseAsync refuses ids that
            // are not in the product list.
            await GetProductsAsync(new string[] { SettingsActivity.InAppPurchaseAdFreeProductId, SettingsActivity.InAppPurchaseFilterProductId, SettingsActivity.InAppPurchaseAlertProductId, SettingsActivity.InAppPurchasePackProductId });
			await GetPurchasedItemsAsync();

			// The callback fires with null once setup ends, even when the billing connection
			// failed.
			refreshUiAction?.Invoke(null);
		}

		internal static bool IsItemPurchased(string productId)
		{
            bool flag = false;

            var settingsService = new com.brilavan.utils.DroidSettingService();

            try
            {
                // If reading with true throws, the setting is read again with false. A locally
                // stored true is enough, even when the server list lacks the item.
                flag |= settingsService.GetSetting<bool>(productId, true);
            }
            catch(Exception ex)
            {
                Console.WriteLine("Failed to reading setting " + productId + " with error: " + ex.Message);

                // Fallback
                flag |= settingsService.GetSetting<bool>(productId, false);
            }


            // Until a purchase query succeeds, only the local setting counts.
            if (_purchases != null)
			{
				flag |= _purchases.Any(x => x.ProductId == productId);
			}

			return flag;
		}

        /// <summary>
        /// Buys the product.
        /// </summary>
        /// <param name="productId">Product identifier.</param>
        /// <param name="context">context.</param>
        internal static async System.Threading.Tasks.Task<bool> BuyProductAsync(string productId, Context context)
		{
			return await MakePurchaseAsync(productId);
		}

        /// <summary>
        /// Gets the product localized price.
        /// </summary>
        internal static string GetProductLocalizedPrice(string productId)
		{
			// An empty string is returned when products are not loaded or the id is unknown.
			string price = string.Empty;

			if (_products != null)
			{
				var product = _products.FirstOrDefault(e => e.ProductId == productId);
				if (product != null)
				{
					// Try get localized price first
                    if(!string.IsNullOrWhiteSpace(product.LocalizedPrice))
                        return product.LocalizedPrice;

					// Get original price without Localization
					return product.OriginalPrice;
				}
			}
            return price;
		}


		/// <summary>
		/// Does something when the helper result returned.
		/// </summary>
		/// <param name="requestCode">Request code.</param>
		/// <param name="resultCode">Result code.</param>
		/// <param name="data">Data.</param>
		internal static void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{

		}

        /// <summary>
        /// Marks the item as purchased.
        /// </summary>
        internal static void MarkItemAsPurchased(string productId, bool flag)
		{
            var settingsService = new com.brilavan.utils.DroidSettingService();
            try
            {
                // Same fallback as reading: if writing with true throws, the write is repeated
                // with false.
                settingsService.SetSetting<bool>(productId, flag, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to writing setting " + productId + " with error: " + ex.Message);

                // Fallback
                settingsService.SetSetting<bool>(productId, flag, false);
            }
        }
		internal static void Disconnect()
		{

        }
        #region IAP

        /// <summary>
        /// Gets the purchasable products.
        /// </summary>
        private static async System.Threading.Tasks.Task GetProductsAsync(string[] productIds)
        {
            // Products load once per process. A failed or empty fetch leaves the list null, so the
            // next call tries again.
            if (_products != null)
                return;

            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                    return;

                // Get product info
                var items = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                if (items != null && items.Any())
                {
                    _products = new List<InAppBillingProduct>();

                    foreach (var item in items)
                    {
                        _products.Add(item);
                    }
                }
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // Disconnect also runs after the early return on a failed connect.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Gets the purchased items.
        /// </summary>
        private static async System.Threading.Tasks.Task GetPurchasedItemsAsync()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                // Purchases are only ever marked true here. An item that drops off the server list
                // stays marked locally.
                if (connected)
                {
                    // Get purchases
                    var items = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                    // A null result keeps the previous list. An empty result replaces it with an
                    // empty list.
                    if (items != null)
                    {
                        // Init
                        _purchases = new List<InAppBillingPurchase>();
                        if (items.Any())
                        {
                            foreach (var item in items)
                            {
                                _purchases.Add(item);
                            }
                        }
                    }

                    // Mark items are purchased according to server's IAP
                    MarkItemsAsPurchased(_purchases);
                }
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Marks the purchased items.
        /// </summary>
        /// <param name="purchases">Purchases.</param>
        private static void MarkItemsAsPurchased(List<InAppBillingPurchase> purchases)
        {
            if (purchases == null)
                return;

            // Mark as purchased for each item
            foreach (var purchase in purchases)
            {
                Console.WriteLine("Mark item as purchased: " + purchase.ProductId);
                MarkItemAsPurchased(purchase.ProductId, true);
            }
        }

        /// <summary>
        /// Buy the specified product.
        /// </summary>
        private static async System.Threading.Tasks.Task<bool> MakePurchaseAsync(string productId)
		{
			// Returns false without contacting billing unless products are loaded and the id is
			// among them.
			if (_products == null)
				return false;

			if (productId == null)
				return false;

			var item = _products.FirstOrDefault(x => x.ProductId == productId);
			if (item == null)
				return false;

            var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
					return false;

                //try to purchase item
                IInAppBillingVerifyPurchase verifyPurchase = null;

				// A null verifier means the purchase is not verified on the app side.
				var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, verifyPurchase);

				//If the state is purchased we are now going to acknowledge this item
				if (purchase != null && purchase.State == PurchaseState.Purchased)
				{
					//When a user purchased an item and you do not acknowledge it, it will be refunded.
					await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                    // In any case, mark item as purchased
                    await OnProductPurchasedAsync(purchase.ProductId);
                    // True only if acknowledging and refreshing both finished. An exception after
                    // payment still returns false.
                    return true;
				}
			}
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
			{
				await billing.DisconnectAsync();
			}

			return false;
		}

        /// <summary>
        /// Products the purchased.
        /// </summary>
        /// <param name="productId">Product identifier.</param>
        private static async System.Threading.Tasks.Task OnProductPurchasedAsync(string productId)
		{
			Console.WriteLine("Successfully purchased item {0}", productId);

            // Reloads purchases so that IsItemPurchased sees the new item before the UI refresh.
            await GetPurchasedItemsAsync();

			// Refresh app display
			_refreshUiAction?.Invoke(productId);
		}

        /// <summary>
        /// Consumes the purchase.
        /// </summary>
        /// <returns>The purchase.</returns>
        /// <param name="purchase">Purchase.</param>
        private static async System.Threading.Tasks.Task<bool> ConsumePurchase(InAppBillingPurchase purchase)
		{
			if (purchase == null)
				return false;

            var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
					return false;

				// Only items in the Purchased state are consumed. Any other state returns false.
				if (purchase.State == PurchaseState.Purchased)
				{
					//Consume the item and you can test the result if needed
					var consumed = await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);

					return consumed;
				}
			}
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
			{
				await billing.DisconnectAsync();
			}

			return false;
		}
        #endregion
    }
}
