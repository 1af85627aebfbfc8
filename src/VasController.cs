/*
 * Supplies lists of VAS items and ship-to options, and checks entered quantities. The release-cart
 * list comes from the in-memory cart in AppContext; other lists are fetched per account from the
 * server with the query GetVasUrl gives for the type, and cached under the type's printed name.
 * CheckQuantity and GetTotalQuantity share one rule for which item field bounds a type, and the
 * release screen applies it using the type stored on the matching cart entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Mellavio.Model;
using Mellavio.Controllers;

namespace Mellavio
{
    public class VasController : BaseController
    {
        public static async Task<List<VasItem>> GetVasItemList(VasType type)
        {
            if (type == VasType.ReleaseCart)
            {
                // Served from the cart, so this path never touches the network or the cache.
                return AppContext.Current.Cart.Items.Select(x => x.Item).ToList();
            }
            else
                return await GetVasItemsFromServer(type);
        }

        /// <summary>
        /// The number of items GetVasItemList gives for the type.
        /// </summary>
        public static async Task<int> GetItemCount(VasType type)
        {
            // A null list counts as zero.
            return (await GetVasItemList(type))?.Count ?? 0;
        }

        /// <summary>
        /// Only AllItems and AtMellavio are limited; every other type accepts any quantity, zero
        /// included.
        /// </summary>
        public static bool CheckQuantity(int quantity, VasType type, VasItem item)
        {
            if (type != VasType.AllItems && type != VasType.AtMellavio)
                return true;

            // For the two limited types zero is rejected; with MellavioQuantity 8, AllItems
            // accepts 8 and rejects 0 and 9.
            if (quantity == 0)
                return false;

            // AtMellavio is bounded by Quantity and AllItems by MellavioQuantity, the same split
            // GetTotalQuantity uses for the popup's total.
            if (type == VasType.AtMellavio)
                return quantity <= item.Quantity;
            else
                return quantity <= item.MellavioQuantity;
        }

        public static bool CheckQuantityInReleaseScreen(int quantity, VasItem item)
        {
            // Matches on item number and checks against the type stored on the cart entry; with no
            // matching entry Find returns null and reading Type throws.
            var cartItem = AppContext.Current.Cart.Items.Find(x => x.Item.Item == item.Item);
            return CheckQuantity(quantity, cartItem.Type, item);
        }
        public static async Task<List<VasItem>> GetVasItemsFromServer(VasType type)
        {
            string key = type.PrintedName();

            List<VasItem> result;
            var cached = Cache.Get<List<VasItem>>(key);
            // An empty cached list counts as a miss, so an empty result is fetched again on every
            // call.
            if (cached?.Count > 0)
            {
                result = cached;
            }
            else
            {
                var acc = AppContext.Current.AccountNumber;
                var url = GetVasUrl(type);
                // The account number is appended after the query's trailing AN8=; AccountNumber
                // throws if no account is set.
                result = await Get<List<VasItem>>(BASE_URL + url + acc);
                // Unlike GetDeliverOptions, a null result is stored too.
                Cache.Set(key, result);
            }

            return result;
        }

        /// <summary>
        /// Keep in step with CheckQuantity: AtMellavio reads Quantity, every other type reads
        /// MellavioQuantity.
        /// </summary>
        public static int GetTotalQuantity(VasItem item, VasType type)
        {
            if (type == VasType.AtMellavio)
                return item.Quantity;
            else
                return item.MellavioQuantity;
        }

        public static async Task<List<DeliverOption>> GetDeliverOptions(int id)
        {
            // Keyed by id, so each ship-to account is cached separately.
            string key = "details" + id;

            List<DeliverOption> result;
            var cached = Cache.Get<List<DeliverOption>>(key);
            if (cached != null && cached.Any())
            {
                result = cached;
            }
            else
            {
                result = await Get<List<DeliverOption>>(BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetShipToInfo&AN8=" + id);
                if (result != null)
                    Cache.Set(key, result);
            }

            return result;
        }

        /// <summary>
        /// Each listed type maps to a fixed query; ReleaseCart and any other type reach the throw,
        /// and GetVasItemList serves ReleaseCart from the cart before reaching here.
        /// </summary>
        private static string GetVasUrl(VasType type)
        {
            switch (type)
            {
                case VasType.Delivered:
                    return "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetDelList&AN8=";
                case VasType.NotDelivered:
                    return "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetReleasedNotDelivered&AN8=";
                case VasType.AtMellavio:
                    return "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetAtMellavioList&AN8=";
                case VasType.AllItems:
                    return "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetAllList&AN8=";
                case VasType.History:
                    return "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetHistoryList&AN8=";
                default:
                    throw new Exception("Vas Item URL not Implemented!");
            }
        }
    }
}
