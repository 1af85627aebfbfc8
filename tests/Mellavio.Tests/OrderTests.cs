/*
 * Drives the order screens end to end through the shared AppSession helpers. Each test logs in,
 * sends text commands such as "tap N" or "type N text", and asserts on the rendered screen text it
 * gets back. Row and Rows read that text, where each list row starts with a "] row:" line, so
 * tests can find a row's number or count rows without fixed indexes. Tests also change server data
 * in Store under its Sync lock, and use Device and Console to check the tablet layout and that
 * failures print no unhandled exception.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Mellavio.Tests
{
    public class OrderTests : AppSession
    {
        /// <summary>
        /// The number of the list row whose lines hold the text.
        /// </summary>
        static string Row(string screen, string text)
        {
            // The lines are searched top-down for the first one holding the text. The text must
            // appear, because FindIndex returns -1 otherwise and indexing with it throws.
            var lines = screen.Split('\n');
            var i = Array.FindIndex(lines, l => l.Contains(text));
            // A row's labels sit on the lines below its "] row:" marker, so the search walks
            // upward to the marker that owns the matched line. If no marker lies above, the index
            // drops below zero and throws.
            while (!lines[i].Contains("] row:"))
                i--;
            // The number printed with that marker is what the tests pass to "tap".
            return Number(lines[i], "] row:");
        }

        /// <summary>
        /// Counts every line on the screen holding a row marker, whichever list it belongs to.
        /// </summary>
        static int Rows(string screen) => screen.Split('\n').Count(l => l.Contains("] row:"));

        [Fact]
        public void ChooseAccountFiltersOpensSubAccountsAndJobAccount()
        {
            var screen = LogIn("multi", "multi123");
            // The multi user reaches the account chooser with two rows before any filter is typed.
            Assert.Equal(2, Rows(screen));

            // Control 3 is the filter entry. Each term, including the lower-case "north" and the
            // number "3000", must narrow the list to one row.
            screen = Do("type 3 north");
            Assert.Equal(1, Rows(screen));
            Assert.Contains("Northwind Builders", screen);
            screen = Do("type 3 3000");
            Assert.Equal(1, Rows(screen));
            Assert.Contains("Pat Lee", screen);

            // Tapping a row opens its sub-accounts. The next tap gives a one-row job account list,
            // and tapping that job account opens the material menu labelled with it.
            screen = Do("tap " + Row(screen, "Pat Lee"));
            Assert.Contains("Northwind Builders", screen);
            Assert.Contains("Lakeside Contractors", screen);
            screen = Do("tap " + Row(screen, "Lakeside Contractors"));
            Assert.Equal(1, Rows(screen));
            screen = Do("tap " + Row(screen, "Lakeside Marina"));
            Assert.Contains("== MaterialTypePage", screen);
            Assert.Contains("- label: Lakeside Marina", screen);
            // VAS and then its stock list show this job's item V-700. The two backs return to the
            // material menu.
            Tap("VAS");
            Assert.Contains("V-700", Tap("At Mellavio"));
            Do("back", "back");

            // The chevron goes back one account level per tap, and each level still shows its
            // rows.
            screen = Tap("chevron_left_white");
            Assert.Contains("== SelectAccountPage", screen);
            Assert.Contains("Lakeside Marina", screen);
            screen = Tap("chevron_left_white");
            Assert.Contains("Lakeside Contractors", screen);

            // Another job account shows its own lists, not the ones cached for the first.
            screen = Do("tap " + Row(screen, "Northwind Builders"));
            Do("tap " + Row(screen, "Northwind Library Annex"));
            Tap("VAS");
            screen = Tap("At Mellavio");
            Assert.Contains("V-500", screen);
            Assert.DoesNotContain("V-700", screen);
            Do("back", "back");

            // Logout asks for confirmation, and "yes" returns to the login page.
            Tap("logout");
            Assert.Contains("== LoginPage", Do("yes"));
        }

        [Fact]
        public void MaterialMenuShowsLateCountsPermissionsAndUpdate()
        {
            // The latest Android build is raised above the running build under the store's lock.
            // The menu then offers Update App while the app stays usable.
            lock (Store.Sync)
                Store.Versions[0].AndroidLatestBuild = 2;
            // A user with a single job account goes straight to the material menu, with no chooser
            // and no back chevron.
            var screen = LogIn("solo", "solo123");
            Assert.Contains("- label: Harbor View Tower", screen);
            // Types with late lines show their late count on the late background, and Misc, with
            // none late, keeps the default one. All sums the counts: 2 + 1 + 0 = 3.
            Assert.Contains("button: Gear (2 late) bg=#FF3C00", screen);
            Assert.Contains("button: Lighting (1 late) bg=#FF3C00", screen);
            Assert.Contains("button: Misc bg=#2D6FB7", screen);
            Assert.Contains("button: All (3 late) bg=#FF3C00", screen);
            // The newline pins VAS as enabled, because a disabled button carries a suffix before
            // the line ends.
            Assert.Contains("button: VAS\n", screen);
            Assert.Contains("button: BOM", screen);
            Assert.DoesNotContain("(disabled)", screen);
            Assert.DoesNotContain("chevron_left_white", screen);
            // Update App opens the store URL held in the version record.
            Assert.Contains("* opened " + Store.Versions[0].AndroidStoreUrl, Tap("Update App"));

            // The viewer account lacks these permissions, so VAS and BOM render disabled.
            screen = LogIn("viewer", "viewer123");
            Assert.Contains("button: VAS (disabled)", screen);
            Assert.Contains("button: BOM (disabled)", screen);

            // With the server gone the menu appears again, and its failed version check throws nothing.
            var errors = new System.IO.StringWriter();
            var stderr = Console.Error;
            // Standard error is captured so that any unhandled exception printed while the version
            // check fails can be found.
            Console.SetError(errors);
            Tap("Gear");
            // The server is stopped after Gear opens, so the check made when the menu reappears
            // fails.
            Server.StopAsync().GetAwaiter().GetResult();
            Assert.Contains("== MaterialTypePage", Do("back"));
            // Standard error is restored before asserting, so a failed assert leaves no later test
            // writing into the captured writer.
            Console.SetError(stderr);
            Assert.DoesNotContain("Unhandled exception", errors.ToString());
        }

        [Fact]
        public void OrderStatusOpensEachStatusOrToasts()
        {
            LogIn("solo", "solo123");
            // Gear opens its status page, and Late has the late background because Gear has late
            // lines.
            var screen = Tap("Gear");
            Assert.Contains("- label: Select the Status of the order you wish to review for Harbor View Tower", screen);
            Assert.Contains("button: Late bg=#FF3C00", screen);

            screen = Tap("Late");
            Assert.Contains("- label: Gear Late Lines", screen);
            // The two late lines match the menu's "2 late", and each late line carries
            // color=#FF0000.
            Assert.Equal(2, Rows(screen));
            Assert.Contains("1 x GR-480 color=#FF0000", screen);
            Do("back");
            Assert.Contains("6 x GR-100", Tap("Schedule"));
            Do("back");
            Assert.Contains("2 x GR-XF75", Tap("Shipped"));
            Do("back");
            // The status page's All button lists all four Gear lines.
            Assert.Equal(4, Rows(Tap("button: All")));
            Do("back");
            // Credits has no lines, so the app stays on the status page and shows a toast instead
            // of an empty list.
            screen = Tap("Credits");
            Assert.Contains("== StatusPage", screen);
            Assert.Contains("* toast: No items match this criteria.", screen);

            Do("back");
            // Misc has no late lines, so its Late button keeps the default background.
            Assert.Contains("button: Late bg=#2D6FB7", Tap("Misc"));
        }

        [Fact]
        public void OrderLinesFilterClearLinksAndNotes()
        {
            LogIn("solo", "solo123");
            // "All (" matches the menu's All type button by its count suffix. "button: All" then
            // picks the status page's All, giving every line of every type.
            Tap("All (");
            var screen = Tap("button: All");
            Assert.Contains("- label: All All Lines", screen);
            Assert.Equal(9, Rows(screen));
            Assert.Contains("- label: 1 x GR-480", screen);

            // Invoice and tracking buttons open the line's document. A tracking number that has
            // nothing to open shows a toast.
            Assert.Contains("* opened https://invoices.example.com/70001.pdf", Tap("Invoice"));
            Assert.Contains("* opened https://tracking.example.com/EF123456", Tap("Tracking: EF123456"));
            Assert.Contains("* toast: No data to show", Tap("Tracking: LC-5521"));

            // The filter entry's number is read once from the list screen and reused for every
            // term.
            var filter = "type " + Number(screen, "Filter...") + " ";
            // Each term is typed in lower case and must narrow the nine lines to exactly the
            // expected item. Matching therefore ignores case and reaches beyond the item number.
            foreach (var (text, item) in new[] { ("gr-4", "GR-480"), ("troffer", "LT-2X4"), ("b2", "LT-DL6"), ("70002", "MS-JBOX"), ("310006", "MS-THHN12") })
            {
                screen = Do(filter + text);
                Assert.Equal(1, Rows(screen));
                Assert.Contains(" x " + item, screen);
            }
            // A purchase-order term can match more than one line, here two.
            Assert.Equal(2, Rows(Do(filter + "po-1001-c")));
            // After filtering by 70002, Invoice shows a toast instead of opening anything.
            Do(filter + "70002");
            Assert.Contains("* toast: No data to show", Tap("Invoice"));

            // Clear brings back all nine lines and empties the filter entry, shown by nothing
            // after the colon.
            screen = Tap("Clear");
            Assert.Equal(9, Rows(screen));
            Assert.Contains("entry \"Filter...\": \n", screen);

            // Notes opens the notes page with the order's note text.
            screen = Tap("Notes");
            Assert.Contains("== NotesPage", screen);
            Assert.Contains("- label: Waiting on breaker sub-assembly.", screen);
        }

        [Fact]
        public void OrderLinesUseTheTabletTemplateOnTablets()
        {
            LogIn("solo", "solo123");
            Tap("Gear");
            // The idiom is switched before the list opens, so the list is built with the tablet
            // row template, whose labels carry "Qty:" and "Item:" prefixes.
            Device.SetIdiom(TargetIdiom.Tablet);
            var screen = Tap("Late");
            Assert.Equal(2, Rows(screen));
            Assert.Contains("- label: Qty: 1", screen);
            Assert.Contains("- label: Item: GR-480", screen);
        }
    }
}
