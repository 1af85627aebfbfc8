/*
 * Keeps the working cart in AppContext.Current.Cart and persists it as JSON in the local database
 * under the account number. Edits mutate the in-memory cart; RemoveCartItem, the address setters
 * and the server merge save it right away, while AddToCart leaves saving to the caller. Releasing
 * posts one row per cart item to the job-management service, and only after success deletes the
 * stored cart, clears the cache and rebuilds the cart from server items whose release quantity is
 * positive.
 */
using Mellavio.Controllers;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mellavio
{
    public class CartController : BaseController
    {
        public static async Task SaveCart()
        {
            var serializeCart = JsonConvert.SerializeObject(AppContext.Current.Cart);
            // The whole cart is written as one row keyed by Account.AccountNumber, so the current
            // account must be set first.
            await Controllers.DBController.SaveCartItem(new DbCart { AccountNumber = AppContext.Current.Account.AccountNumber, Json = serializeCart });
		}
		
		public static async Task LoadCart()
        {
            var cart = new Cart();
            var cartResources = await Controllers.DBController.GetCartItem(AppContext.Current.Account.AccountNumber);

            // With no stored row the empty Cart created above is used instead.
            if (cartResources != null)
            {
                cart = JsonConvert.DeserializeObject<Cart>(cartResources.Json);
            }
            AppContext.Current.Cart = cart;
        }

        public static async Task ReleaseCart()
        {
            // PostReleaseItems either returns true or throws, so a failed release propagates from
            // here and leaves the stored cart in place.
            if (await PostReleaseItems())
            {
                await RemoveCurrentCart();
                Cache.ClearCache();
                await UpdateCartFromServerItems();
            }
        }

        public static async Task UpdateCartFromServerItems()
        {
            try
            {
                // Only server items with a positive ReleaseQuantity are merged; matching is by the
                // Item code, not by object identity.
                List<VasItem> itemsToMerge = (await VasController.GetVasItemList(VasType.AllItems)).FindAll(x => x.ReleaseQuantity > 0);
                var cart = AppContext.Current.Cart;

                foreach (var item in itemsToMerge)
                {
                    var cartItem = cart.Items.Find(x => x.Item.Item == item.Item);
                    if (cartItem == null)
                    {
                        cart.Items.Add(new CartItem()
                        {
                            Item = item,
                            Quantity = item.ReleaseQuantity,
                            Type = VasType.ReleaseCart
                        });
                    }
                    else
                    {
                        // The larger quantity wins, e.g. a cart quantity of 3 against a release
                        // quantity of 5 becomes 5, while 7 stays 7; the existing Type is kept.
                        cartItem.Quantity = Math.Max(cartItem.Quantity, item.ReleaseQuantity);
                    }
                }

                await SaveCart();
                Hud.Dismiss();
            }
            catch (Exception ex)
            {
				// Failures are tracked and shown as a toast instead of being rethrown.
				Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }
        }

        public static void AddToCart(VasItem item, int quantity, VasType type)
        {
            var cart = AppContext.Current.Cart;
            if (cart == null)
                throw new Exception("Unable to process cart");

            // An existing line has its quantity replaced, not added to: adding 2 to a line of 4
            // leaves 2, and its original Type stays. Nothing is saved here; the change reaches the
            // database on the next SaveCart.
            CartItem cartItem = cart.Items.Find(x => x.Item.Item == item.Item);
            if (cartItem != null)
            {
                cartItem.Quantity = quantity;
                return;
            }

            cart.Items.Add(new CartItem()
            {
                Item = item,
                Quantity = quantity,
                Type = type
            });
        }

        public static async Task RemoveCartItem(VasItem item)
        {
            var cart = AppContext.Current.Cart;
            if (cart == null)
                throw new Exception("Unable to process cart");

            // The null-conditional skips lines without an Item instead of throwing on them.
            var foundCartItem = cart.Items.FirstOrDefault(x => x.Item?.Item == item.Item);
            if (foundCartItem == null)
                throw new Exception("Error: There is no such item in your Cart!");

            cart.Items.Remove(foundCartItem);

            await SaveCart();
        }

        public static void ClearCart()
        {
            // Only the in-memory cart is reset; the stored copy remains until RemoveCurrentCart
            // removes it.
            AppContext.Current.Cart = new Cart();
        }

		public static async Task RemoveCurrentCart()
		{
			// The stored row is deleted using AppContext.Current.AccountNumber before the
			// in-memory cart is reset.
			await Controllers.DBController.RemoveCartItem(AppContext.Current.AccountNumber);
			ClearCart();
		}

        public static async Task<List<DeliverOption>> GetAddressList()
        {
            List<DeliverOption> list = await VasController.GetDeliverOptions(AppContext.Current.AccountNumber);
            // Every option is reset to transparent first, so only the first option whose Shipto
            // matches the cart's delivery address ends up highlighted.
            foreach (var address in list)
                address.BackgroundColor = Color.Transparent;

            if (AppContext.Current.Cart?.DeliveredTo?.Shipto != null)
            {
                int addressID = AppContext.Current.Cart.DeliveredTo.Shipto;
                var foundDeliveryOption = list.Where(x => x.Shipto == addressID).FirstOrDefault();
                if (foundDeliveryOption != null)
                    foundDeliveryOption.BackgroundColor = Constants.Colors.SelectedBackground;
            }

            return list;
        }

        public static async Task SaveAddressToCart(DeliverOption address)
        {
            // The two overloads are exclusive modes: picking a delivery option clears the manual
            // address and its override flag, while the manual overload below clears DeliveredTo
            // and sets the flag.
            Cart cart = AppContext.Current.Cart;
            cart.DeliveredTo = address;
            cart.AddressOverrideFlag = false;
            cart.MailingName = null;
            cart.AddressLine1 = null;
            cart.AddressLine2 = null;
            cart.State = null;
            cart.City = null;
            cart.Zip = null;

            await SaveCart();
        }

        public static async Task SaveAddressToCart(string name, string line1, string line2, string state, string city, string zip)
        {
            Cart cart = AppContext.Current.Cart;
            cart.DeliveredTo = null;
            cart.AddressOverrideFlag = true;
            cart.MailingName = name;
            cart.AddressLine1 = line1;
            cart.AddressLine2 = line2;
            cart.State = state;
            cart.City = city;
            cart.Zip = zip;

            await SaveCart();
        }

        public static async Task<bool> PostReleaseItems()
        {
            try
            {
                var items = new List<Dictionary<string, object>>();
                var cart = AppContext.Current.Cart;
                int accountNumber = AppContext.Current.AccountNumber;

                // One timestamp is captured for the batch and each row adds its index in
                // milliseconds, so rows 0, 1 and 2 are offset by 0, 1 and 2 ms before
                // MillisecondsSinceMidnight is applied.
                var date = DateTime.Now;
                for (int i = 0; i < cart.Items.Count(); i++)
                {
                    var cartItem = cart.Items[i];
                    var item = new Dictionary<string, object>();
                    item["AN8"] = accountNumber;
                    item["SHAN"] = cart.DeliveredTo?.Shipto;
                    item["CITM"] = cartItem.Item.Item;
                    item["SOQS"] = cartItem.Quantity;
                    item["DEL1"] = cart.Contact;
                    item["DEL2"] = cart.Notes;
                    item["release_no"] = cart.ReleaseNo;
					item["MILSEC"] = date.AddMilliseconds(i).MillisecondsSinceMidnight();
					item["USER"] = AppContext.Current.Account.AccountName;
                    // DeliverOn must be set; reading Value on an empty date throws, which is
                    // tracked and rethrown below.
                    item["DLDT"] = cart.DeliverOn.Value.ToJulian();
                    item["FRTH"] = cart.DeliveryMethod;
                    item["DSC1"] = cartItem.Item.Description;
                    item["address_override_flag"] = cart.AddressOverrideFlag;
                    item["mailing_name"] = cart.MailingName;
                    item["address_line_1"] = cart.AddressLine1;
                    item["address_line_2"] = cart.AddressLine2;
                    item["city"] = cart.City;
                    item["state"] = cart.State;
                    item["zip"] = cart.Zip;
                    // The same payload either releases or only submits the items, depending on
                    // AllowVasRelease.
                    item["operation"] = AppContext.Current.AllowVasRelease ? "Release" : "Submit";
                    items.Add(item);
                }

                var response = await Post<ReleaseCartResponse>(BaseController.BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPProcessCart", items);
                // A missing or false Success is turned into an exception, so this method returns
                // true or throws.
                if (response?.Success != true)
                    throw new Exception("Operation unsuccessful");
                return response.Success;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }
    }
}
