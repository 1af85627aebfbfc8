/*
 * Drives the app's BOM screens by text commands and checks both the rendered screen text and the
 * in-memory Store behind it. The helpers chain taps to reach a state: AddLine saves one cart line
 * and returns to the menu, and ToReleasePage signs in as solo and goes on to the release page.
 * After and TapRow pick a control by where it sits relative to a piece of text. Tests that change
 * stored records take Store.Sync first, so the change cannot interleave with a request the app is
 * serving. Cart, history and permissions are read from the same Store the requests update, so each
 * test's setup shows up in the app's answers.
 */
using System;
using System.Linq;
using Mellavio.Server;
using Xunit;

namespace Mellavio.Tests
{
    public class BomTests : AppSession
    {
        /// <summary>
        /// The number of the first control holding `control` at or after the line holding `text`.
        /// </summary>
        static string After(string screen, string text, string control) =>
            Number(screen.Substring(screen.IndexOf(text, StringComparison.Ordinal)), control);

        /// <summary>
        /// Taps the list row whose labels hold the text.
        /// </summary>
        string TapRow(string text)
        {
            var screen = Screen.Render();
            // Only lines above the text are kept, so the last row header among them is the row
            // that holds the text; if there is none, Last() throws.
            var rows = screen.Substring(0, screen.IndexOf(text, StringComparison.Ordinal)).Split('\n').Where(l => l.EndsWith("] row:"));
            return Do("tap " + Number(rows.Last(), "row:"));
        }

        /// <summary>
        /// From the BOM menu: opens the materials, releases `qty` of the row holding `row`, and goes
        /// back to the menu, which the header's back button reaches after saving the cart.
        /// </summary>
        string AddLine(string row, string qty)
        {
            var screen = Tap("Material");
            Do("tap " + After(screen, row, "Release Qty"), "type 1 " + qty);
            Tap("Done");
            return Tap("chevron_left_white");
        }

        /// <summary>
        /// Signs in as solo with one cart line and goes on through the address and the method.
        /// </summary>
        string ToReleasePage(string row, string qty, string address, string method)
        {
            LogIn("solo", "solo123");
            Tap("BOM");
            AddLine(row, qty);
            Tap("Release Cart");
            Tap("Next");
            TapRow(address);
            return TapRow(method);
        }

        /// <summary>
        /// Single throws unless exactly one material of account 1001 has this item and PO, so the
        /// data file must keep that pair unique.
        /// </summary>
        BomMaterial Material(string item, string po) =>
            Store.FindAccount(1001).BomMaterials.Single(m => m.MellavioItemNo == item && m.CustomerPo == po);

        [Fact]
        public void MenuShowsTheAccountAndEnablesTheReleaseCartWithPermissionAndItems()
        {
            LogIn("solo", "solo123");
            var screen = Tap("BOM");
            Assert.Contains("== BomMenuPage", screen);
            Assert.Contains("- label: Harbor View Tower", screen);
            Assert.Contains("button: Release Cart (disabled)", screen);

            // Saving one line of 5 enables Release Cart; the trailing newline in the next
            // assertion tells the enabled button apart from "(disabled)".
            screen = AddLine("Item: B-11", "5");
            Assert.Contains("button: Release Cart\n", screen);
            Assert.Contains("== BomCartPage", Tap("Release Cart"));
            Do("back");
            Assert.Contains("== BomHistoryPage", Tap("History"));

            // The same saved cart without the BOM release permission.
            Store.FindUser("solo").Config.AllowBomRelease = false;
            // FindUser changed the stored user in place, matching the name case-insensitively
            // after trimming; the fresh sign-in then shows the saved cart with the button
            // disabled.
            LogIn("solo", "solo123");
            Assert.Contains("button: Release Cart (disabled)", Tap("BOM"));
        }

        [Fact]
        public void MaterialsFilterClearAndThePopupRejectsZeroOrOverRemainingElseSavesTheLine()
        {
            LogIn("solo", "solo123");
            Tap("BOM");
            var screen = Tap("Material");
            // Splitting on the label gives one more piece than there are matches, so 3 here means
            // three material rows.
            Assert.Equal(3, screen.Split("Release Qty").Length - 1);

            screen = Do("type " + Number(screen, "Filter...") + " coupling");
            Assert.Contains("Item: B-11", screen);
            Assert.DoesNotContain("Item: B-10", screen);
            screen = Tap("Clear");
            Assert.Equal(3, screen.Split("Release Qty").Length - 1);

            screen = Do("tap " + After(screen, "PO: PO-1001-B", "Release Qty"));
            Assert.Contains("-- popup ReleasePopup", screen);
            Assert.Contains("Total quantity: 250", screen);
            // The row's limit is 250, so 0 and 251 sit just outside the accepted range; each
            // attempt must leave the popup open with a toast, and 250 itself is then accepted.
            foreach (var qty in new[] { "0", "251" })
            {
                Do("type 1 " + qty);
                screen = Tap("Done");
                Assert.Contains("* toast: Quantity not accepted!", screen);
                Assert.Contains("-- popup ReleasePopup", screen);
            }
            Do("type 1 250");
            screen = Tap("Done");
            Assert.DoesNotContain("-- popup", screen);

            Tap("chevron_left_white");
            screen = Tap("Release Cart");
            Assert.Contains("PO: PO-1001-B", screen);
            Assert.Contains("entry \"\": 250", screen);
            // A single Remove button means the popup saved exactly one cart line.
            Assert.Equal(1, screen.Split("Remove").Length - 1);
        }

        [Fact]
        public void CartEditsAreSavedAndLoadedAgainFilterKeepsMatchingLinesRemoveEmptiesItAndNextToasts()
        {
            LogIn("solo", "solo123");
            Tap("BOM");
            AddLine("Item: B-11", "5");
            var screen = Tap("Release Cart");
            Assert.Contains("Item: B-11", screen);
            Assert.Contains("entry \"\": 5", screen);
            // Nothing is tapped after typing 7, yet the next sign-in shows 7, so the edit is saved
            // as it is typed.
            Do("type " + Number(screen, "entry \"\"") + " 7");

            LogIn("solo", "solo123");
            Tap("BOM");
            // A second line added after signing in again must keep the edited first line rather
            // than replace it.
            AddLine("PO: PO-1001-B", "20");
            screen = Tap("Release Cart");
            Assert.Contains("entry \"\": 7", screen);

            // The filter keeps the lines it matches, and a blank one shows them all again.
            screen = Do("type " + Number(screen, "Filter...") + " coupling");
            Assert.Contains("Item: B-11", screen);
            Assert.DoesNotContain("Item: B-10", screen);
            screen = Do("type " + Number(screen, "Filter...") + " ");
            Assert.Contains("Item: B-10", screen);
            Assert.Contains("Item: B-11", screen);

            Tap("Remove");
            screen = Tap("Remove");
            // "Item: B-1" is a prefix of both B-10 and B-11, so this single check proves both
            // lines are gone.
            Assert.DoesNotContain("Item: B-1", screen);
            Assert.Contains("* toast: No items for release", Tap("Next"));
        }

        [Fact]
        public void ReleasePostsTheCartWithItsDetailsAndReturnsToTheRootOrToastsTheFailure()
        {
            var screen = ToReleasePage("PO: PO-1001-B", "20", "Harbor View Yard", "Courier Delivery");
            Assert.Contains("== ReleaseBomPage", screen);
            Assert.Contains("- label: Harbor View Yard, 5 Dock Road, Springfield, IL 62702", screen);
            Assert.Contains("- label: Courier Delivery", screen);
            Assert.Contains("date: " + DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"), screen);
            Do("date " + Number(screen, "date:") + " 2030-01-15",
               "type " + Number(screen, "entry \"Contact\"") + " Ann Bell",
               "type " + Number(screen, "editor:") + " Gate 2",
               "type " + Number(screen, "entry \"PO Override\"") + " PO-X",
               "type " + Number(screen, "entry \"Release No\"") + " R-77");

            // Setting Remaining to 10, below the 20 requested, makes the post fail; the history
            // count staying at 3 shows that nothing was written.
            lock (Store.Sync) Material("B-10", "PO-1001-B").Remaining = 10;
            screen = Tap("Submit");
            Assert.Contains("* toast: Error saving cart", screen);
            Assert.Contains("== ReleaseBomPage", screen);
            Assert.Equal(3, Store.FindAccount(1001).BomHistory.Count);

            // With 250 remaining the post succeeds and takes off the 20 released, leaving 230.
            lock (Store.Sync) Material("B-10", "PO-1001-B").Remaining = 250;
            screen = Tap("Submit");
            Assert.Contains("== MaterialTypePage", screen);
            // The missing back chevron shows that navigation returned to the root page rather than
            // pushing a new page.
            Assert.DoesNotContain("chevron_left_white", screen);
            Assert.Equal(230, Material("B-10", "PO-1001-B").Remaining);
            var posted = Store.FindAccount(1001).BomHistory.Last();
            // The chosen address and method are stored as ship-to 10012 and freight code "COU".
            Assert.Equal(("B-10", "PO-1001-B", 20, 10012, "COU"), (posted.MellavioItemNo, posted.CustomerPo, posted.Quantity, posted.ShipTo, posted.FreightCode));
            Assert.Equal(("Ann Bell", "Gate 2", "PO-X", "R-77", "solo"), (posted.Contact, posted.Notes, posted.PoOverride, posted.ReleaseNo, posted.User));
            // The date is stored as a Julian int: 2030-01-15 gives 1000 * 130 + 15 = 130015.
            Assert.Equal(Store.Julian(new DateTime(2030, 1, 15)), posted.RequestedDate);

            // Release Cart is disabled again because a successful release empties the saved cart.
            Assert.Contains("button: Release Cart (disabled)", Tap("BOM"));
        }

        [Fact]
        public void HistoryShowsEntriesAndTheInvoiceOpensItsLinkOrToastsNoData()
        {
            LogIn("solo", "solo123");
            Tap("BOM");
            var screen = Tap("History");
            Assert.Contains("Date: 02/19/2025", screen);
            Assert.Contains("Item: B-10", screen);
            Assert.Contains("Qty: 200", screen);
            Assert.Contains("Invoice: 880001", screen);
            // Two Invoice buttons appear; one entry has a link and the other has none, which the
            // next two taps check.
            Assert.Equal(2, screen.Split("button: Invoice").Length - 1);

            Assert.Contains("* opened https://invoices.example.com/880001.pdf", Tap("Invoice: 880001"));
            Assert.Contains("* toast: No data to show", Tap("Invoice: 880002"));
        }

        [Fact]
        public void DeliveryPopupShowsTheMethodsDoneHandsTheChoiceBackAndCancelCloses()
        {
            ToReleasePage("Item: B-11", "5", "Harbor View Tower", "Mellavio Truck");
            var screen = Tap("Change Method");
            Assert.Contains("-- popup DeliveryPopup", screen);
            Assert.Contains("picker \"Delivery Method\": Mellavio Truck [items: Mellavio Truck | Pickup at Branch | Courier Delivery]", screen);
            // Picker items are counted from 0, so index 1 is Pickup at Branch and index 2 is
            // Courier Delivery.
            Do("pick 1 1");
            screen = Tap("Done");
            Assert.DoesNotContain("-- popup", screen);
            Assert.Contains("- label: Pickup at Branch", screen);

            Tap("Change Method");
            Do("pick 1 2");
            // Cancel discards the pick of index 2, so the label keeps the earlier choice.
            screen = Tap("Cancel");
            Assert.DoesNotContain("-- popup", screen);
            Assert.Contains("- label: Pickup at Branch", screen);

            Tap("Submit");
            // Pickup at Branch is posted with freight code "WCA".
            Assert.Equal("WCA", Store.FindAccount(1001).BomHistory.Last().FreightCode);
        }

        [Fact]
        public void WithoutTheBomReleasePermissionNothingCanBeReleased()
        {
            // The multi user reaches the job account through its customer row; that account's
            // permissions leave Release Qty disabled on its material.
            LogIn("multi", "multi123");
            TapRow("Northwind Builders");
            TapRow("Northwind Library Annex");
            Tap("BOM");
            var screen = Tap("Material");
            Assert.Contains("Item: B-90", screen);
            Assert.Contains("button: Release Qty (disabled)", screen);
        }
    }
}
