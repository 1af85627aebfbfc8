/*
 * Fetches BOM materials, ship-to addresses and BOM history from the job-management HTTP endpoint,
 * and keeps the persisted BOM cart in step with AppContext.Current.BomCart. Material and history
 * reads check an in-memory Cache with a ten-minute lifetime first, and download only on a miss.
 * Every cart change edits the in-memory cart and then calls SaveCart, which writes the whole cart
 * as JSON through DBController. LoadCart restores the cart and has to run before the cart is
 * edited.
 */
using Mellavio.Model;
using Mellavio.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mellavio.Controllers
{
    public class BomController : BaseController
    {
        public static async Task<List<BomMaterial>> GetBomMaterials(int accountNumber)
        {
            // A cached list counts only if it is non-empty and under ten minutes old; an empty or
            // expired list triggers a download. The key is the same for every account number.
            return Cache.Get<List<BomMaterial>>("bom") is List<BomMaterial> cachedItems && cachedItems.Count > 0 ? cachedItems : await DownloadBomMaterials(accountNumber);
        }

        public static async Task<List<ReleaseAddress>> GetAddressList(int accountNumber)
        {
            var urlAddress = BaseController.BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetShipToInfo&AN8=" + accountNumber.ToString();
            return await BaseController.Get<List<ReleaseAddress>>(urlAddress);
        }

        private static async Task<List<BomMaterial>> DownloadBomMaterials(int accountNumber)
        {
            var urlAddress = BaseController.BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetMaterialList&AN8=" + accountNumber.ToString();
            var result = await BaseController.Get<List<BomMaterial>>(urlAddress);
            // The download is cached even when null or empty, but the read side treats an empty
            // list as a miss, so the next call downloads again.
            Cache.Set("bom", result);
            return result;
        }

        public static async Task<List<BomHistoryEntry>> GetBomHistoryEntries(int accountNumber)
        {
            return Cache.Get<List<BomHistoryEntry>>("bom_history") is List<BomHistoryEntry> cachedItems && cachedItems.Count > 0 ? cachedItems : await DownloadBomHistoryEntries(accountNumber);
        }

        private static async Task<List<BomHistoryEntry>> DownloadBomHistoryEntries(int accountNumber)
        {
            var urlAddress = BaseController.BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPGetBOMHistory&AN8=" + accountNumber.ToString();
            var result = await BaseController.Get<List<BomHistoryEntry>>(urlAddress);
            Cache.Set("bom_history", result);
            return result;
        }

        public static async Task<SuccessResponse> PostBomCart(List<BomTransaction> items)
        {
            var urlAddress = BaseController.BASE_URL + "appname=IFSJobManagement&prgname=HTTP&arguments=-AHTTPJobManagement%23EPProcessBOMCart";
            return await Post<SuccessResponse>(urlAddress, items);
        }

        public static async Task SaveBomMaterialToCart(BomMaterial material, int quantity)
        {
            var cart = AppContext.Current.BomCart;

            // A cart line is identified by item number and customer PO together, so the same item
            // under two POs gives two lines.
            var item = cart.Items.FirstOrDefault(x => x.Material.MellavioItemNumber == material.MellavioItemNumber && x.Material.CustomerPO == material.CustomerPO);

            // The quantity replaces the old one rather than adding to it: a line holding 3 that is
            // saved with 5 ends at 5.
            if (item != null) item.Quantity = quantity;
            else cart.Items.Add(new BomCartItem { Material = material, Quantity = quantity });

            await SaveCart();
        }

        public static async Task SaveCart()
        {
            // The whole cart is serialized each time, so the stored row reflects every line at
            // once.
            var json = JsonConvert.SerializeObject(AppContext.Current.BomCart);
            await DBController.SaveCartItem(new Model.DataBaseModel.DbBomCart()
            {
                AccountNumber = AppContext.Current.AccountNumber,
                Json = json
            });
        }

        public static async Task LoadCart()
        {
            var cart = new BomCart();

            // With no saved row, the fresh empty cart stays in place, so an account without a
            // saved cart starts empty.
            var item = await DBController.GetBomCartItem(AppContext.Current.Account.AccountNumber);
            if (item != null)
            {
                cart = JsonConvert.DeserializeObject<BomCart>(item.Json);
            }

            AppContext.Current.BomCart = cart;
        }

        public static async Task RemoveCartItem(BomMaterial item)
        {
            var cart = AppContext.Current.BomCart;

            if (cart == null) throw new Exception("Unable to process BOM cart");

            // Matches on item number and PO, as SaveBomMaterialToCart keeps one line for each.
            var removed = cart.Items.FirstOrDefault(x => x.Material?.MellavioItemNumber == item.MellavioItemNumber && x.Material?.CustomerPO == item.CustomerPO);

            if (removed == null) throw new Exception("Error: There is no such item in your Cart!");

            cart.Items.Remove(removed);

            await SaveCart();
        }

        public static async Task RemoveCart()
        {
            // The database delete throws when no row exists, and then the in-memory cart is left
            // as it was.
            await DBController.RemoveBOMCartItem(AppContext.Current.AccountNumber);
            AppContext.Current.BomCart = new BomCart();
        }
    }

    public static class Cache
    {
        class CacheItem {
            public DateTime date;
            public Object val;
        }

        /// <summary>
        /// Expired entries aren't removed; they stay until Set overwrites them or ClearCache drops
        /// them.
        /// </summary>
        static Dictionary<string, CacheItem> Data = new Dictionary<string, CacheItem>();

        static readonly double CacheDuration = 10.0; // in minutes

        public static void Set(string key, Object val)
        {
            var cacheItem = new CacheItem
            {
                date = DateTime.Now,
                val = val
            };

            // Overwrites any entry under the same key and restarts its ten-minute lifetime.
            Data[key] = cacheItem;
        }

        public static T Get<T>(string key) where T: class
        {
            if (Data.ContainsKey(key))
            {
                var cacheItem = Data[key];

                // An entry set at time t is returned while the current time is before t plus 10
                // minutes; after that Get gives null.
                var expires = cacheItem.date.AddMinutes(CacheDuration);

                if (expires > DateTime.Now)
                {
                    // A stored value of another type yields null through the as cast, the same as
                    // a miss.
                    return cacheItem.val as T;
                } else
                {
                    return null;
                }    
            } else
            {
                return null;
            }
        }

        public static void ClearCache()
        {
            Data.Clear();
        }
    }
}
