/*
 * Walks the VAS release flow for account 1001 through its screens: menu counts, the typed lists,
 * the quantity popup, the release cart, address and delivery method, and the release details that
 * post the cart. The helpers find controls by reading the rendered text. Near picks the first
 * matching control at or after an item's line, or the nearest one above it, and TapRow and
 * AddToCart build on it; Rows pairs each row's title and value labels. Tests change the server's
 * stock through Store under its Sync lock, then assert on both the screen and the server's records
 * after a release or submit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Mellavio.Server;
using Xunit;

namespace Mellavio.Tests
{
    /// <summary>
    /// The VAS jobs: menu, lists, quantity popup, release cart, delivery address and method,
    /// release details and submit.
    /// </summary>
    public class VasTests : AppSession
    {
        /// <summary>
        /// This is the server's record for account 1001. Change it only under Store.Sync.
        /// </summary>
        Account Harbor => Store.FindAccount(1001);
        /// <summary>
        /// First throws if the account has no stock entry for the item.
        /// </summary>
        VasStock Stock(Account account, string item) => account.VasItems.First(s => s.Item == item);

        string SoloVas()
        {
            // The solo user lands on the material menu, so one tap reaches the VAS menu.
            LogIn("solo", "solo123");
            return Tap("VAS");
        }

        /// <summary>
        /// The number of the first control holding the text, nearest the line holding the item:
        /// after it, or before it.
        /// </summary>
        static string Near(string screen, string item, string control, bool before = false)
        {
            // The item must appear on the screen. With before set, the lines above it are reversed
            // so the nearest control above wins; otherwise the search starts at the item's own
            // line.
            var lines = screen.Split('\n').ToList();
            var at = lines.FindIndex(l => l.Contains(item));
            return Number(string.Join("\n", before ? Enumerable.Reverse(lines.Take(at)) : lines.Skip(at)), control);
        }

        /// <summary>
        /// A row's "row:" marker sits above its labels, so the search looks before the text.
        /// </summary>
        string TapRow(string text) => Do("tap " + Near(Screen.Render(), text, "row:", true));

        string AddToCart(string item, int quantity)
        {
            // The button after the item's line opens its quantity popup. The popup's Quantity
            // entry and Done are then read from that popup screen.
            var screen = Do("tap " + Near(Screen.Render(), item, "button: "));
            return Do("type " + Number(screen, "\"Quantity\"") + " " + quantity, "tap " + Number(screen, "Done"));
        }

        /// <summary>
        /// The list rows as "Title=Value", in order.
        /// </summary>
        static string Rows(string screen) =>
            string.Join(" ", Regex.Matches(screen, @"- label: (.*)\n\s+- label: (.*)").Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value));

        /// <summary>
        /// Formats dates the way the date control prints and accepts them.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        [Fact]
        public void MenuCountsEachListSyncsTheCartAndLoadsTheSavedOne()
        {
            // Zeroing every released-not-delivered quantity leaves the Not Delivered list empty.
            lock (Store.Sync)
                Harbor.VasItems.ForEach(s => s.ReleasedNotDelivered = 0);
            var screen = SoloVas();
            Assert.Contains("- label: Harbor View Tower", screen);
            // Each list button is followed by its count label.
            Assert.Contains("button: Not Delivered\n- label: 0 Items", screen);
            Assert.Contains("button: At Mellavio\n- label: 2 Items", screen);
            Assert.Contains("button: Delivered\n- label: 2 Items", screen);
            Assert.Contains("button: All Items\n- label: 4 Items", screen);
            Assert.Contains("button: History\n- label: 4 Items", screen);
            // The server's pending release quantity (V-400: 1) is synced into the cart before it is counted.
            Assert.Contains("button: Release Cart\n- label: 1 Items", screen);
            // An empty list shows a toast instead of opening.
            Assert.Contains("* toast: No items match this criteria", Tap("Not Delivered"));
            Assert.Contains("== JobsitePage", Tap("History"));
            // The menu's control numbers are unchanged after back, so the earlier render's Release
            // Cart number still works.
            screen = Do("back", "tap " + Number(screen, "Release Cart"));
            Assert.Contains("Item #=V-400", Rows(screen));
            // The quantity entry is the nearest entry above V-400's label and holds the synced 1.
            Assert.Contains($"[{Near(screen, "V-400", "entry", true)}] entry \"\": 1", screen);

            // Started again with the server's pending quantity gone, the saved cart still holds it.
            lock (Store.Sync)
                Stock(Harbor, "V-400").CartQuantity = 0;
            // Reset drops the in-memory session, so the count of 1 has to come from the saved
            // cart.
            AppContext.Reset();
            screen = SoloVas();
            Assert.Contains("button: Release Cart\n- label: 1 Items", screen);
        }

        [Fact]
        public void ListsShowTheRowsOfTheirTypeAndInvoiceLinksOpen()
        {
            SoloVas();
            // Rows joins each title with its value, so a whole row compares as one string in
            // column order.
            var rows = Rows(Tap("button: Delivered"));
            Assert.Contains("Type=Gear Quantity=4 Orig. Qty=12 Item #=V-100 Desc=Panelboard 42-circuit PO #=PO-1001-A Notes=Stored in bay 4", rows);
            Assert.Contains("Quantity=5 Orig. Qty=5 Item #=V-300", rows);
            Assert.DoesNotContain("V-200", rows);
            Do("back");
            var screen = Tap("Not Delivered");
            Assert.Contains("- label: Released For Delivery", screen);
            Assert.Contains("Type=Lighting Quantity=3 Orig. Qty=3 Item #=V-200", Rows(screen));
            Do("back");
            // At Mellavio rows end with the quantity in the release cart, 0 before anything is
            // added.
            Assert.Contains("Quantity=6 Orig. Qty=12 Item #=V-100 Desc=Panelboard 42-circuit PO #=PO-1001-A Notes=Stored in bay 4 Release Qty=0", Rows(Tap("At Mellavio")));
            Do("back");
            // All Items splits V-100's original 12 into 6 at stock, 2 pending and 4 at the
            // jobsite: 6 + 2 + 4 = 12.
            Assert.Contains("Type=Gear At Mellavio=6 Orig. Qty=12 Pending Delivery=2 At Jobsite=4 Mfg Ship Date=10/26/2024 Item #=V-100", Rows(Tap("All Items")));
            Do("back");
            screen = Tap("History");
            Assert.Contains("Release Qty=4 Orig. Qty=12 Entered Date=01/10/2025 Invoice Date=02/05/2025 Release By=Harbor View Tower "
                + "Order Number=4001 Shipping Invoice=70010 Release No=R-1 PO Number=PO-1001-A Item #=V-100", Rows(screen));
            Assert.Contains("Shipping Invoice=70011 Release No=R-2", Rows(screen));
            // Only one History row has a document, so there is exactly one More information
            // button.
            Assert.Single(Regex.Matches(screen, "More information"));
            Assert.Contains("* opened https://invoices.example.com/70010.pdf", Tap("More information"));
        }

        [Fact]
        public void QuantityPopupAddsToTheCartSavesItAndRefreshesTheRows()
        {
            SoloVas();
            var screen = Tap("At Mellavio");
            screen = Do("tap " + Near(screen, "V-100", "button: "));
            // The popup shows the item and the 6 available in the At Mellavio list.
            Assert.Contains("-- popup QuantityPopup\n- label: Item # V-100\n- label: Total quantity: 6", screen);
            Assert.DoesNotContain("-- popup", Tap("Cancel"));
            // Done on the blank field of an item not in the cart reads 0 and closes the popup.
            Do("tap " + Near(Screen.Render(), "V-100", "button: "));
            Assert.DoesNotContain("-- popup", Tap("Done"));

            // Adding 4 closes the popup, and the row now reads 6 - 4 = 2 with Release Qty 4.
            screen = AddToCart("V-100", 4);
            Assert.DoesNotContain("-- popup", screen);
            Assert.Contains("Quantity=2 Orig. Qty=12 Item #=V-100 Desc=Panelboard 42-circuit PO #=PO-1001-A Notes=Stored in bay 4 Release Qty=4", Rows(screen));
            // The menu loads the cart again from storage: V-100 beside the synced V-400.
            Assert.Contains("button: Release Cart\n- label: 2 Items", Do("back"));
        }

        [Fact]
        public void ReleaseCartChecksEditsRemovesSavesOnLeavingAndReleases()
        {
            SoloVas();
            Tap("At Mellavio");
            AddToCart("V-100", 4);
            Do("back");
            var screen = Tap("Release Cart");
            // The entry number is read once and stays valid while the cart's rows keep their
            // order.
            var quantity = Near(screen, "V-100", "entry", true);
            // At Mellavio holds 6 of V-100: 9 is rejected and the field reverts.
            Assert.Contains($"[{quantity}] entry \"\": 4", Do($"type {quantity} 9"));
            // 3 is within the 6 available, so it is kept.
            Assert.Contains($"[{quantity}] entry \"\": 3", Do($"type {quantity} 3"));
            // Leaving the cart saves the edit, so reopening shows 3.
            Assert.Contains("button: Release Cart\n- label: 2 Items", Do("back"));
            screen = Tap("Release Cart");
            Assert.Contains($"[{quantity}] entry \"\": 3", screen);

            // A line's remove control is the "tap:" marker above it. A successful remove drops the
            // line.
            screen = Do("tap " + Near(screen, "V-100", "tap:", true));
            Assert.Contains("* toast: Success", screen);
            Assert.DoesNotContain("V-100", screen);
            // With V-400 still in the cart and no address chosen yet, Release opens the address
            // page.
            Assert.Contains("== AddressPage", Tap("button: Release"));
            screen = Do("back");
            // Removing the last line and then releasing an empty cart shows a toast and lands on
            // the jobsite page.
            screen = Do("tap " + Near(screen, "V-400", "tap:", true), "tap " + Number(screen, "button: Release"));
            Assert.Contains("* toast: No items for Release!", screen);
            Assert.Contains("== JobsitePage", screen);
        }

        [Fact]
        public void DeliveryAddressHighlightsTheSavedOneThenMethodThenDetails()
        {
            SoloVas();
            Tap("Release Cart");
            var screen = Tap("button: Release");
            Assert.Contains("== AddressPage", screen);
            // The saved address is listed without a background.
            Assert.Contains("row:\n  - label: Harbor View Tower, 100 Harbor Way, Springfield, IL 62701", screen);
            screen = TapRow("Harbor View Yard");
            Assert.Contains("== SelectVasDeliveryPage", screen);
            Assert.Contains("Mellavio Truck", screen);
            // Choosing an address and then a method shows the chosen address on the details page.
            Assert.Contains("- label: Harbor View Yard, 5 Dock Road, Springfield, IL 62702", TapRow("Pickup at Branch"));

            // Change Address returns to the list with the chosen address highlighted and the other
            // left plain.
            screen = Tap("Change Address");
            Assert.Contains("row: bg=#E6E6E6\n  - label: Harbor View Yard", screen);
            Assert.Contains("row:\n  - label: Harbor View Tower", screen);
            // The switch reveals the new-address form, and each field is typed by its quoted
            // label.
            screen = Do("tap " + Number(screen, "switch"));
            foreach (var (field, text) in new[] { ("Name", "Dock Office"), ("Address Line 1", "1 Pier Rd"), ("City", "Springfield"), ("State", "IL"), ("Zip", "62703") })
                Do($"type {Number(screen, $"\"{field}\"")} {text}");
            screen = Tap("Submit");
            Assert.Contains("== SelectVasDeliveryPage", screen);
            Assert.Contains("- label: Dock Office, 1 Pier Rd, , IL, Springfield, 62703", TapRow("Courier Delivery"));
        }

        [Fact]
        public void ReleaseDetailsAreKeptAndReleasePostsTheCart()
        {
            SoloVas();
            Tap("Release Cart");
            Tap("button: Release");
            TapRow("Harbor View Tower");
            var screen = TapRow("Mellavio Truck");
            Assert.Contains("- label: Harbor View Tower, 100 Harbor Way, Springfield, IL 62701", screen);
            var date = Number(screen, "date:");
            // A date one day ahead is moved up to two days, the earliest the picker accepts.
            Assert.Contains("date: " + Day(2), Do($"date {date} {Day(1)}"));
            Do($"date {date} {Day(5)}", $"type {Number(screen, "\"Contact\"")} Jo Site",
                $"type {Number(screen, "editor")} Gate 2", $"type {Number(screen, "\"Release No\"")} R-77");

            // Back to the cart; with an address chosen, Release goes straight to the details.
            Assert.Contains("- label: Release Cart", Do("back", "back", "back"));
            screen = Tap("button: Release");
            Assert.Contains("== ReleaseDetailsPage", screen);
            // All four details survive leaving and coming back.
            foreach (var kept in new[] { "date: " + Day(5), "\"Contact\": Jo Site", "editor: Gate 2", "\"Release No\": R-77" })
                Assert.Contains(kept, screen);

            // Release posts the cart. The menu then shows success and an empty, disabled cart, and
            // Not Delivered grows to 3.
            screen = Tap("button: Release");
            Assert.Contains("== VasPage", screen);
            Assert.Contains("* toast: Success", screen);
            Assert.Contains("button: Release Cart (disabled)\n- label: 0 Items", screen);
            Assert.Contains("button: Not Delivered\n- label: 3 Items", screen);
            lock (Store.Sync)
            {
                var stock = Stock(Harbor, "V-400");
                // On the server, V-400 now has 1 released and not delivered, and its cart quantity
                // is cleared.
                Assert.Equal((1, 1, 0), (stock.AtMellavio, stock.ReleasedNotDelivered, stock.CartQuantity));
                var release = Harbor.VasHistory.Last();
                // The last history entry carries the chosen ship-to and freight code, the typed
                // contact, notes and release number, and the Julian value of the chosen date.
                Assert.Equal(("V-400", 1, 10011, "OTK", "Jo Site", "Gate 2", "R-77"),
                    (release.Item, release.Quantity, release.ShipTo, release.Freight, release.Contact, release.Notes, release.ReleaseNo));
                Assert.Equal(Store.Julian(DateTime.Today.AddDays(5)), release.DeliverDate);
            }
        }

        [Fact]
        public void ShipToErrorWarnsEarlyDateAndRefusedReleaseKeepTheCart()
        {
            lock (Store.Sync)
            {
                // This customer name lets the picker take any date, and the ship-to list holds
                // only an error entry.
                Store.FindUser("solo").CustomerName = "MELLAVIO ELECTRIC";
                Harbor.ShipTos = new() { new ShipTo { ErrorMessage = "Ship-to lookup failed" } };
            }
            SoloVas();
            Tap("Release Cart");
            var screen = Tap("button: Release");
            // The error text is shown where the addresses would be, and a typed address lets the
            // flow go on.
            Assert.Contains("- label: Ship-to lookup failed", screen);
            screen = Do("tap " + Number(screen, "switch"));
            Do($"type {Number(screen, "\"Name\"")} Dock Office", "tap " + Number(screen, "Submit"));
            screen = TapRow("Mellavio Truck");

            // This customer's picker takes any date; the release still wants two days ahead.
            screen = Do($"date {Number(screen, "date:")} {Day(1)}", "tap " + Number(screen, "button: Release"));
            Assert.Contains("* toast: Please choose a date!", screen);
            Assert.Contains("== ReleaseDetailsPage", screen);

            // With no stock left on the server, the release is refused.
            lock (Store.Sync)
                Stock(Harbor, "V-400").AtMellavio = 0;
            screen = Do($"date {Number(screen, "date:")} {Day(3)}", "tap " + Number(screen, "button: Release"));
            // A refused release stays on the details page and keeps the cart, so the menu still
            // counts 1.
            Assert.Contains("* toast: Operation unsuccessful", screen);
            Assert.Contains("== ReleaseDetailsPage", screen);
            Assert.Contains("button: Release Cart\n- label: 1 Items", Do("back", "back", "back", "back"));
            // No history entry was added.
            Assert.Equal(4, Harbor.VasHistory.Count);
        }

        [Fact]
        public void WithoutReleaseTheCartIsSubmittedAndStaysPending()
        {
            LogIn("multi", "multi123");
            TapRow("Pat Lee");
            TapRow("Lakeside Contractors");
            TapRow("Lakeside Marina");
            Tap("VAS");
            Tap("At Mellavio");
            AddToCart("V-700", 2);
            Do("back");
            Tap("Release Cart");
            // This account's cart offers Submit instead of Release.
            var screen = Tap("button: Submit");
            // No ship-tos exist for this account, so a new address is typed.
            Assert.Contains("- label: No Data Found!", screen);
            screen = Do("tap " + Number(screen, "switch"));
            Do($"type {Number(screen, "\"Name\"")} Dock Office", "tap " + Number(screen, "Submit"));
            screen = TapRow("Pickup at Branch");
            // Only the name was filled, so every other part prints empty.
            Assert.Contains("- label: Dock Office, , , , , ", screen);

            screen = Tap("button: Submit");
            Assert.Contains("* toast: Success", screen);
            // Submitted, not released: the server keeps it pending and the cart is synced from it.
            Assert.Contains("button: Release Cart\n- label: 1 Items", screen);
            lock (Store.Sync)
            {
                var stock = Stock(Store.FindAccount(4001), "V-700");
                // The server keeps the 2 as CartQuantity with nothing released, and AtMellavio
                // stays 3.
                Assert.Equal((3, 0, 2), (stock.AtMellavio, stock.ReleasedNotDelivered, stock.CartQuantity));
            }
        }
    }
}
