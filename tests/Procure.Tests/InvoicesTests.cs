/*
 * Drives the invoice pages end to end. Each test starts a fresh Backend, opens a Device on one
 * page, and sends it text commands through Do, which returns the screen as text. It then confirms
 * the effects through the backend's Log or by querying the backend directly with Post. Invoice and
 * Codes are the shared readers: Invoice fetches one invoice's JSON by search, and Codes pulls
 * invoice numbers out of a rendered list. Each test builds and disposes its own backend and
 * device, so edits made in one test never reach another.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Procure.Tests
{
    // Invoices: lists, receiving updates, details, approve / hold / release, line GLs and the GL budget summary (issue: invoices).
    public class InvoicesTests
    {
        /// <summary>
        /// Searches as the default user with InvoiceId 0 and the given code, one page of ten, and
        /// returns the first item. Items[0] throws when nothing matches, so callers pass codes that
        /// exist.
        /// </summary>
        static JsonElement Invoice(Backend backend, string code)
            => backend.Post("Invoices", ("AccessToken", backend.TokenOf("alice")), ("InvoiceId", "0"), ("SearchCode", code), ("SearchType", "0"), ("Page", "1"), ("PageSize", "10"))
                .GetProperty("Result").GetProperty("Items")[0];

        /// <summary>
        /// Keeps only lines starting with "- INV-", drops the two-character bullet and cuts at the
        /// first space, so "- INV-4480  $125.82 | ..." yields "INV-4480". Rows keep their screen
        /// order, which the exact-array assertions depend on.
        /// </summary>
        static string[] Codes(string screen) => screen.Split('\n').Where(l => l.StartsWith("- INV-")).Select(l => l.Substring(2).Split(' ')[0]).ToArray();

        [Fact]
        public void EachListHoldsItsOwnInvoicesAndTheSettingNarrowsThem()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoices");
            Assert.Contains("- INV-4480  $125.82 | Order :  PO-0999  Sac :  $0.00 | Date :  ", device.Screen);
            Assert.Contains("Status :  Needs Approval | Riverside Clinic | US Foods | Recieving Date :", device.Screen);
            Assert.Equal(10, Codes(device.Screen).Length);

            // Typing in the setting narrows the list to the single matching invoice. The typed
            // text is only the numeric part, without the INV- prefix.
            Assert.Equal(new[] { "INV-4471" }, Codes(device.Do("tap Setting", "type \"Invoice No\" 4471")));
            // After the toggle, the typed order number, not an invoice number, selects the
            // invoice.
            Assert.Equal(new[] { "INV-88102" }, Codes(device.Do("tap Setting", "toggle \"Order No\"", "type \"Order No\" PO-1006")));

            // The approvals list holds its own set of invoices, and its rows carry no status text,
            // as the next check proves.
            Assert.Equal(new[] { "INV-88101", "INV-88102" }, Codes(device.Do("menu", "tap \"Invoice Approvals\"")));
            Assert.DoesNotContain("  Status :  ", device.Screen);
            // The hold list has yet another set. Exact array equality also fixes the row order.
            Assert.Equal(new[] { "INV-4471", "INV-7702" }, Codes(device.Do("menu", "tap Hold")));
        }

        [Fact]
        public void ReceivingChangesAreSavedForTheChangedRowsOnly()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoices");

            // Edits the date and status of the INV-4480 row only, then saves. The log must then
            // hold a save entry for id 2004.
            device.Do("date \"INV-4480/Recieving Date\" 2026-12-01", "pick \"INV-4480/Recieving Status\" \"Partially Received\"", "tap Save");

            Assert.Contains("InvoiceUpdate alice save 2004", backend.Log);
            var invoice = Invoice(backend, "INV-4480");
            // The date entered as 2026-12-01 comes back as "12/1/2026": month/day/year without
            // leading zeros.
            Assert.Equal("12/1/2026", invoice.GetProperty("RecievingDate").GetString());
            // After picking "Partially Received", the invoice's Status reads 2.
            Assert.Equal(2, invoice.GetProperty("Status").GetInt32());
        }

        [Fact]
        public void DetailsShowLinesAttachmentsApprovalTextAndTheSettingPager()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoice Approvals");

            // Opens one invoice's details and expands its attachments by tapping the count label's
            // exact text.
            var screen = device.Do("tap INV-88101", "tap \"1 Attachment\"");
            Assert.Contains("1 Attachment\nINV-88101.pdf", screen);
            Assert.Contains("- Canola Oil 35 lb | Item :  SYS-51009 | Price/Unit :  $42.10  Qty :  3 | Total :  $126.30  Taxes :  $0.00 | GL Code :  5100-02  <Change GL>", screen);
            device.Do("refresh");
            // The details load once on opening and once on refresh, so the detail request for 2001
            // appears twice.
            Assert.Equal(2, backend.Log.Count(l => l == "Invoices alice detail 2001"));
            Assert.Contains("Invoice total differs from PO-1005", device.Do("tap \"INV-88101 Requires Approval\""));

            // Going back and tapping Setting puts the pager first on the details page. Tapping
            // Setting again hides it, so the attachment label comes first.
            Assert.StartsWith("=== Invoice Details ===\ntoolbar: (Setting)\n{- 1 +}  Page 1 of 1  Total :2", device.Do("back", "tap Setting"));
            Assert.StartsWith("=== Invoice Details ===\ntoolbar: (Setting)\n1 Attachment", device.Do("tap Setting"));
        }

        [Fact]
        public void FailedRequestsShowTheirMessageAndLeaveThePagesUsable()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoice Approvals");

            // Cuts the network while on the details page. Ok dismisses the no-connection warning
            // that appears when the network goes off.
            device.Do("tap INV-88101", "network off", "tap Ok");
            // A search now fails: the connect message must appear and the busy overlay must not
            // remain.
            var screen = device.Do("tap Setting", "tap ok");
            Assert.Contains("Hang tight, Procure is trying to connect.", screen);
            Assert.DoesNotContain("(busy)", screen);
            Assert.DoesNotContain("the app failed", device.Do("tap Ok", "refresh"));

            // Changes page while offline, then reconnects. Save on the invoice list must return
            // without a busy overlay left behind.
            device.Do("tap Ok", "menu", "tap Invoices", "tap Ok", "network on");
            Assert.DoesNotContain("(busy)", device.Do("tap Save"));

            // Logging out on the backend ends the token, so the device's next request gets the
            // expired-session message.
            backend.Post("Logout", ("AccessToken", backend.TokenOf("alice")));
            Assert.Contains("Your session has expired. Please log in again.", device.Do("tap Setting", "type \"Invoice No\" 4471"));
        }

        [Fact]
        public void ApproveHoldAndReleaseLeaveThePageWithTheNewState()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoice Approvals");

            // Approving from the details returns to the approvals list, which no longer holds that
            // invoice.
            var screen = device.Do("tap INV-88101", "tap Approve");
            Assert.Equal(new[] { "INV-88102" }, Codes(screen));
            Assert.Equal("Approved", Invoice(backend, "INV-88101").GetProperty("StatusDef").GetString());

            screen = device.Do("menu", "tap Invoices", "tap INV-88090", "tap Hold");
            // Only the INV-88090 row is checked, so another row's On Hold text cannot satisfy the
            // assertion.
            Assert.Contains("Status :  On Hold | Northwind Hospital | Sysco Foods", screen.Split('\n').First(l => l.StartsWith("- INV-88090")));

            // Releasing from the hold list removes the invoice from that list and sets its status
            // to Approved.
            screen = device.Do("menu", "tap Hold", "tap INV-7702", "tap Release");
            Assert.Equal(new[] { "INV-4471", "INV-88090" }, Codes(screen));
            Assert.Equal("Approved", Invoice(backend, "INV-7702").GetProperty("StatusDef").GetString());
        }

        [Fact]
        public void ChangedLineGlsAreSaved()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoice Approvals");

            // Picks a new GL for the Rice line only. The log must then report exactly one changed
            // line.
            device.Do("tap INV-88101", "tap \"Rice/Change GL\"", "tap 5200-02", "tap Save");

            Assert.Contains("InvoiceDetailUpdate alice save 2001 (1 changed)", backend.Log);
            // Reads the lines of invoice 2001 straight from the backend. The first line is
            // expected to carry the new GL.
            var lines = backend.Post("Invoices", ("AccessToken", backend.TokenOf("alice")), ("InvoiceId", "2001"), ("Page", "1"), ("PageSize", "10"))
                .GetProperty("Result").GetProperty("InvoiceDetails").GetProperty("Items");
            Assert.Equal("5200-02", lines[0].GetProperty("Gl").GetString());
        }

        [Fact]
        public void GlSumOfAnInvoiceAndOfAnOrderLine()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoice Approvals");

            // In the invoice's GL sum the total is split into parts: item 218.30 + tax 0.00 + sac
            // 25.00 = 243.30.
            var screen = device.Do("tap INV-88101", "tap \"GL Sum\"", "tap Dietary");
            Assert.Contains("- 5100-02  Food - Raw | Lakeview Care Center  Total :  $243.30 | Budget this period :  $12,000.00", screen);
            Assert.Contains("Item Amount :  $218.30  Tax :  $0.00 | Sac Amount :  $25.00", screen);

            // For an order line, the screen still shows "> Housekeeping" next to the Nursing GL
            // total, and there is no item amount breakdown.
            screen = device.Do("menu", "tap Orders", "tap PO-1003", "tap \"Hand Sanitizer/GL Sum\"", "tap Nursing");
            Assert.Contains("> Housekeeping", screen);
            Assert.Contains("- 5200-01  Medical Supplies | Northwind Hospital  Total :  $109.20 | Budget this period :  $15,000.00", screen);
            Assert.DoesNotContain("Item Amount", screen);
        }

        [Fact]
        public void StatusHistoryOfAnInvoiceAndOfALine()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Invoices");

            // A row's View link opens its status history, which lists On Hold. The Notes tab then
            // shows the note text.
            Assert.Contains("On Hold  ", device.Do("tap \"INV-7702/View\""));
            Assert.Contains("Waiting for credit memo on two gowns.", device.Do("tap Notes"));
            // A line's history row shows the status, a date fifteen days before today in M/d/yyyy,
            // and the user. The expected text is therefore built from DateTime.Today.
            Assert.Contains("=== Status history ===\ntabs: [Status history]  Notes\nPrice check  " + DateTime.Today.AddDays(-15).ToString("M/d/yyyy") + "  Bob Martinez",
                device.Do("back", "tap INV-88101", "tap \"Canola Oil/View\""));
        }
    }
}
