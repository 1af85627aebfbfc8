/*
 * Checks the rules the app's jobs rest on by calling controllers, models and AppContext directly
 * instead of through screens. Run moves an async controller call onto a thread-pool task and
 * blocks for its result, so xUnit's synchronous facts can call it. Item builds a VasItem with 10
 * total and 6 in MellavioQuantity by default. Some tests log in first so AppContext holds an
 * authenticated account and the test server is reachable; others need only Start or no session.
 * The cache test reaches the private Data dictionary by reflection to age an entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Mellavio.Controllers;
using Mellavio.Model;
using Xunit;

namespace Mellavio.Tests
{
    /// <summary>
    /// The rules the jobs rest on, where they can break without a job's test noticing.
    /// </summary>
    public class RuleTests : AppSession
    {
        /// <summary>
        /// Task.Run starts the call off the calling thread before blocking. The async method's
        /// continuations therefore never wait on the blocked thread.
        /// </summary>
        static T Run<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

        static void Run(Func<Task> call) => Task.Run(call).GetAwaiter().GetResult();

        /// <summary>
        /// The defaults, Quantity 10 and MellavioQuantity 6, are the bounds the quantity checks
        /// below are traced against.
        /// </summary>
        static VasItem Item(string code, int quantity = 10, int mellavioQuantity = 6) =>
            new VasItem { Item = code, Quantity = quantity, MellavioQuantity = mellavioQuantity };

        [Fact]
        public void CacheServesWithinTenMinutesAndMissesAnEmptyOrExpiredEntry()
        {
            LogIn("solo", "solo123");
            var cached = new List<BomMaterial> { new BomMaterial { MellavioItemNumber = "CACHED" } };
            // A non-empty list cached under "bom" is handed back by the controller as the very
            // same instance.
            Cache.Set("bom", cached);
            Assert.Same(cached, Run(() => BomController.GetBomMaterials(1001)));
            // Reading the key as another type gives null instead of a cast failure.
            Assert.Null(Cache.Get<string>("bom"));

            // Reflection reaches the private static Data dictionary so the entry's date can be set
            // 11 minutes back, one minute past the ten-minute life.
            var data = (IDictionary)typeof(Cache).GetField("Data", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var entry = data["bom"];
            entry.GetType().GetField("date").SetValue(entry, DateTime.Now.AddMinutes(-11));
            Assert.Null(Cache.Get<List<BomMaterial>>("bom"));
            // An expired entry is a miss, so the controller's result lacks the cached marker item.
            Assert.DoesNotContain(Run(() => BomController.GetBomMaterials(1001)), m => m.MellavioItemNumber == "CACHED");

            // An empty cached list also counts as a miss, and the controller returns the three
            // materials from the server.
            Cache.Set("bom", new List<BomMaterial>());
            Assert.Equal(3, Run(() => BomController.GetBomMaterials(1001)).Count);
        }

        [Fact]
        public void JulianDatesConvertBothWays()
        {
            Assert.Equal(new DateTime(2024, 2, 1), 124032.ToJulianDate());
            Assert.Equal(new DateTime(1999, 12, 31), 99365.ToJulianDate());
            // Only positive values convert: zero and negatives give null. A null date converts
            // back to 0, so 0 stands for no date in both directions.
            Assert.Null(0.ToJulianDate());
            Assert.Null((-1).ToJulianDate());
            Assert.Equal(124366, new DateTime(2024, 12, 31).ToJulian());
            Assert.Equal(0, ((DateTime?)null).ToJulian());
        }

        [Fact]
        public void QuantitiesAreCheckedAgainstTheListAndTheCart()
        {
            var item = Item("A");
            Assert.True(VasController.CheckQuantity(99, VasType.Delivered, item));
            // For AtMellavio the quantity must lie between 1 and Quantity, so 0 and 11 fail and 10
            // passes. AllItems is bounded by MellavioQuantity instead, so 6 passes and 7 fails.
            // Delivered puts no bound on 99.
            Assert.False(VasController.CheckQuantity(0, VasType.AtMellavio, item));
            Assert.True(VasController.CheckQuantity(10, VasType.AtMellavio, item));
            Assert.False(VasController.CheckQuantity(11, VasType.AtMellavio, item));
            Assert.True(VasController.CheckQuantity(6, VasType.AllItems, item));
            Assert.False(VasController.CheckQuantity(7, VasType.AllItems, item));

            // CurrentQuantity per type: before any add, AtMellavio shows the full 10 and the
            // release cart 0.
            Assert.Equal(10, item.CurrentQuantity(VasType.AtMellavio));
            Assert.Equal(0, item.CurrentQuantity(VasType.ReleaseCart));
            // Adding 3 from AllItems takes them off AtMellavio (10 - 3 = 7) and shows 3 for both
            // AllItems and the release cart, while Delivered keeps its 10.
            CartController.AddToCart(item, 3, VasType.AllItems);
            Assert.Equal(7, item.CurrentQuantity(VasType.AtMellavio));
            Assert.Equal(3, item.CurrentQuantity(VasType.AllItems));
            Assert.Equal(3, item.CurrentQuantity(VasType.ReleaseCart));
            Assert.Equal(10, item.CurrentQuantity(VasType.Delivered));

            // The release screen checks against the type the item was added from.
            Assert.True(VasController.CheckQuantityInReleaseScreen(6, item));
            // Because the item was added from AllItems, the MellavioQuantity bound of 6 applies,
            // not the 10 of Quantity.
            Assert.False(VasController.CheckQuantityInReleaseScreen(7, item));
        }

        [Fact]
        public void TheCartReplacesQuantitiesAndTheServerOnlyRaisesThem()
        {
            LogIn("solo", "solo123");
            var cart = AppContext.Current.Cart;
            // Two separate objects with the same code give one cart line. The second add replaces
            // the quantity with 2 instead of summing to 6, and the type stays AtMellavio from the
            // first add.
            CartController.AddToCart(Item("V-100"), 4, VasType.AtMellavio);
            CartController.AddToCart(Item("V-100"), 2, VasType.AllItems);
            Assert.Single(cart.Items);
            Assert.Equal(2, cart.Items[0].Quantity);
            Assert.Equal(VasType.AtMellavio, cart.Items[0].Type);

            // The server holds a release quantity of 1 for V-400: it is added, then never lowers a
            // larger local quantity.
            Run(CartController.UpdateCartFromServerItems);
            // After the sync, the server's pending V-400 line sits beside the local V-100 line.
            Assert.Equal(1, cart.Items.Find(x => x.Item.Item == "V-400").Quantity);
            cart.Items.Find(x => x.Item.Item == "V-400").Quantity = 5;
            Run(CartController.UpdateCartFromServerItems);
            Assert.Equal(5, cart.Items.Find(x => x.Item.Item == "V-400").Quantity);
            // The second sync matched the existing V-400 line, so no duplicate was added.
            Assert.Equal(2, cart.Items.Count);
        }

        [Fact]
        public void SignInSuffixesPickTheServerAndAreStripped()
        {
            Start();
            // The username is trimmed, and the +92 suffix selects ProductionV2 and is removed
            // while the rest keeps its case.
            Assert.True(Run(() => AuthenticationController.Authenticate(" Solo+92 ", "solo123")));
            Assert.Equal(TargetServer.ProductionV2, AppContext.Current.TargetServer);
            Assert.Equal("Solo", AppContext.Current.User);

            // Suffix matching ignores case, so +DEV selects Development.
            Assert.True(Run(() => AuthenticationController.Authenticate("solo+DEV", "solo123")));
            Assert.Equal(TargetServer.Development, AppContext.Current.TargetServer);

            // Only the last suffix is taken, and the server stays chosen after a failure.
            Assert.False(Run(() => AuthenticationController.Authenticate("solo+92+dev", "solo123")));
            Assert.Equal(TargetServer.Development, AppContext.Current.TargetServer);
            Assert.Equal("solo", AppContext.Current.User);

            // With no suffix the target goes back to Production, so an earlier choice does not
            // carry into the next sign-in.
            Assert.True(Run(() => AuthenticationController.Authenticate("solo", "solo123")));
            Assert.Equal(TargetServer.Production, AppContext.Current.TargetServer);
        }

        [Fact]
        public void TheBuildIsComparedWithTheAndroidCutoffAndLatestBuild()
        {
            Start();
            // A null summary counts as usable, so a missing version record never blocks the app.
            Assert.True(((VersionSummary)null).IsAppUsable());
            // Only the Android fields are compared here. The iOS values of 9 would fail both
            // checks if they were read.
            var summary = new VersionSummary { AndroidBuildCutoff = 1, AndroidLatestBuild = 1, IosBuildCutoff = 9, IosLatestBuild = 9 };
            Assert.True(summary.IsAppUsable());
            Assert.True(summary.IsNewestVersion());
            // A latest build of 2 makes the app not newest yet still usable. A cutoff of 2 makes
            // it unusable, so the running build counts as 1.
            summary.AndroidLatestBuild = 2;
            Assert.True(summary.IsAppUsable());
            Assert.False(summary.IsNewestVersion());
            summary.AndroidBuildCutoff = 2;
            Assert.False(summary.IsAppUsable());
        }

        [Fact]
        public void PermissionsNeedTheAccountAndTheUserWhereBothHaveThem()
        {
            var context = AppContext.Current;
            // With no account set, the permissions read false.
            Assert.False(context.AllowBom);
            context.Account = new UserAccount { AllowBom = true, AllowVas = true, AllowBomRelease = true };
            var config = new UserConfig { AllowBom = false, AllowVas = true, AllowBomRelease = true, AllowVasRelease = true };
            context.Authentication = new AuthenticationAccount { JobManagement = new JobManagement { UserConfig = config } };
            // BOM is allowed on the account but not in the user config, so it reads false.
            Assert.False(context.AllowBom);
            Assert.True(context.AllowVas);
            Assert.True(context.AllowBomRelease);
            // AllowVasCart is set on neither object, so it stays false.
            Assert.False(context.AllowVasCart);

            // The new account leaves AllowBomRelease unset, which turns that permission off
            // although the config still allows it.
            context.Account = new UserAccount { AllowBom = true, AllowVas = true };
            // The config is changed in place, and the context reads it on each access, so the
            // flips take effect without reassigning it.
            config.AllowBom = true;
            config.AllowVas = false;
            Assert.True(context.AllowBom);
            Assert.False(context.AllowVas);
            Assert.False(context.AllowBomRelease);
            // AllowVasRelease is true though the account sets no such flag, so the user config
            // alone decides this one.
            Assert.True(context.AllowVasRelease);
        }

        [Fact]
        public void BomCartLinesAreKeptPerItemAndPurchaseOrder()
        {
            LogIn("solo", "solo123");
            // The two materials share an item number but differ in purchase order, so they make
            // two cart lines.
            var first = new BomMaterial { MellavioItemNumber = "B-10", CustomerPO = "PO-1001-A" };
            var second = new BomMaterial { MellavioItemNumber = "B-10", CustomerPO = "PO-1001-B" };
            Run(() => BomController.SaveBomMaterialToCart(first, 5));
            Run(() => BomController.SaveBomMaterialToCart(second, 7));
            // A fresh object with the first material's item and purchase order replaces its
            // quantity 5 with 9 instead of adding a line.
            Run(() => BomController.SaveBomMaterialToCart(new BomMaterial { MellavioItemNumber = "B-10", CustomerPO = "PO-1001-A" }, 9));

            // The in-memory cart is swapped for an empty one, so LoadCart must rebuild the lines
            // from saved storage.
            AppContext.Current.BomCart = new BomCart();
            Run(BomController.LoadCart);
            var lines = AppContext.Current.BomCart.Items;
            Assert.Equal(2, lines.Count);
            Assert.Equal(9, lines.Find(x => x.Material.CustomerPO == "PO-1001-A").Quantity);
            Assert.Equal(7, lines.Find(x => x.Material.CustomerPO == "PO-1001-B").Quantity);

            // Removal matches on item and purchase order, leaving only the PO-1001-A line.
            Run(() => BomController.RemoveCartItem(second));
            Assert.Equal("PO-1001-A", Assert.Single(AppContext.Current.BomCart.Items).Material.CustomerPO);
        }

        [Fact]
        public void AReleaseDateUnderTwoDaysAheadIsRefused()
        {
            // Without an account the accepted submit stops at saving the cart, so nothing is posted.
            Start();
            AppContext.Current.Authentication = new AuthenticationAccount { CustomerName = "Harbor Electric LLC" };
            var cart = AppContext.Current.Cart;
            var controller = new ReleaseDetailsPageController();
            // One tick short of two days ahead is refused and leaves DeliverOn null. Midnight
            // exactly two days ahead is accepted and stored.
            controller.DeliverDate = DateTime.Today.AddDays(2).AddTicks(-1);
            controller.Submit(null);
            Assert.Null(cart.DeliverOn);

            controller.DeliverDate = DateTime.Today.AddDays(2);
            controller.Submit(null);
            Assert.Equal(DateTime.Today.AddDays(2), cart.DeliverOn);
        }
    }
}
