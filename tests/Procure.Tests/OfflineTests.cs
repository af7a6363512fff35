/*
 * Tests invoices entered on the device for later submission: listing and searching them, creating
 * one with vendor, location and items, editing, submitting and deleting, and opening or adding
 * attachments. Each test builds a fresh Backend and a Device opened on "Offline Invoice Entry" and
 * drives it with text commands. It checks the returned screen, the backend Log, and the stored
 * record fetched through Offline. Expected dates are computed from DateTime.Today because the
 * listed entries are dated relative to the day the test runs.
 */
using System;
using System.Linq;
using Xunit;

namespace Procure.Tests
{
    // Offline invoice entry: search, create, edit, items, save, submit, delete; attachments and photos (issue: offline).
    public class OfflineTests
    {
        /// <summary>
        /// Takes the first word after the "- " bullet of every list line. It reads entry numbers as
        /// well as picker codes such as vendor and location.
        /// </summary>
        static string[] Codes(string screen) => screen.Split('\n').Where(l => l.StartsWith("- ")).Select(l => l.Substring(2).Split(' ')[0]).ToArray();

        /// <summary>
        /// Fetches one stored offline invoice by id and returns its Result as raw JSON text. Tests
        /// search that text with Contains for fragments such as "\"Total\":58.25".
        /// </summary>
        static string Offline(Backend backend, long id)
            => backend.Post("InvoiceOfflineDetail", ("AccessToken", backend.TokenOf("alice")), ("InvoiceOfflineId", id.ToString())).GetProperty("Result").ToString();

        [Fact]
        public void ListSearchesByNumberDatesAndPages()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");
            Assert.Contains("- GBP-1187  Entry | Date :  " + DateTime.Today.AddDays(-12).ToString("M/d/yyyy") + "  Total: $117.00 | Riverside Clinic | Green Bay Produce", device.Screen);
            Assert.Equal(10, Codes(device.Screen).Length);
            device.Do("refresh");
            // Opening and then refreshing the list each send one search, so two search entries are
            // logged.
            Assert.Equal(2, backend.Log.Count(l => l.StartsWith("InvoiceOfflineSearch alice search")));

            // Moving Date From back 21 days brings three entries into range. The exact array also
            // fixes their order.
            Assert.Equal(new[] { "ACE-20931", "GBP-1187", "ACE-20877" },
                Codes(device.Do("tap Setting", $"date \"Date From\" {DateTime.Today.AddDays(-21):yyyy-MM-dd}", "tap ok")));
            // The number narrows the list to one entry without tapping ok.
            Assert.Equal(new[] { "GBP-1187" }, Codes(device.Do("type \"Invoice No\" 1187")));

            // The page opens on dates that find nothing; a search that then finds an invoice shows it.
            device.Do("tap Setting", $"date \"Date From\" {DateTime.Today:yyyy-MM-dd}", "tap ok", "menu", "tap Announcements", "menu", "tap \"Offline Invoice Entry\"");
            Assert.Contains("Nothing found here.", device.Screen);
            // Widening the dates and typing a number must show the found row and drop the
            // empty-result message.
            var screen = device.Do("tap Setting", $"date \"Date From\" {DateTime.Today.AddDays(-21):yyyy-MM-dd}", "type \"Invoice No\" 1187");
            Assert.Equal(new[] { "GBP-1187" }, Codes(screen));
            Assert.DoesNotContain("Nothing found here.", screen);
        }

        [Fact]
        public void NewOfflineInvoiceIsSavedWithItsItemsAndTotal()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");

            // The Vendor picker lists vendor codes, and the Location picker lists location codes.
            device.Do("tap \"Add Offline Invoice\"", "type \"Invoice Number\" GBP-2001", "tap Vendor");
            Assert.Equal(new[] { "ACE", "GBP" }, Codes(device.Screen));
            device.Do("tap \"Green Bay Produce\"", "tap Location");
            Assert.Equal(new[] { "NWH", "RSD" }, Codes(device.Screen));
            device.Do("tap \"Riverside Clinic\"", "type \"Reference 1\" Kitchen", "type \"Reference 2\" WK-50", "type \"Total Tax\" 1.25", "type \"Shipping & Handling\" 3");
            // Adds one item: 40 × 1.35 = 54.00, the item total the form shows.
            device.Do("tap \"Add Invoice Item\"", "type \"Item Number\" GBP-TOM", "type \"Item Name\" \"Tomatoes, Roma\"", "tap \"Unit Of Measure\"", "tap Pound",
                "tap \"GL Code\"", "tap 5100-03", "type Quantity 40", "type Price 1.35");
            Assert.Contains("[Total: $54.00]", device.Screen);

            var screen = device.Do("tap ok", "tap Save");

            Assert.Contains("- Tomatoes, Roma | Item :  GBP-TOM  Price/Unit :  $1.35/LB | GL Code :  5100-03  Qty :  40", screen);
            Assert.Contains("(Delete)  (Add Attachment)", screen);
            // The new entry's id is the fourth space-separated word of its single save log line.
            var id = long.Parse(backend.Log.Single(l => l.StartsWith("InvoiceOfflineUpdate alice save ")).Split(' ')[3]);
            var saved = Offline(backend, id);
            // The stored total adds tax and shipping to the item total: 54.00 + 1.25 + 3 = 58.25.
            Assert.Contains("\"Total\":58.25", saved);
            Assert.Contains("\"Ref2\":\"WK-50\"", saved);
            Assert.Contains("\"ItemCode\":\"GBP-TOM\"", saved);
            // The GL sum for the new entry's GL comes to the same 58.25.
            Assert.Contains("- 5100-03  Food - Raw | Riverside Clinic  Total :  $58.25", device.Do("tap \"GL Sum\"", "tap Dietary"));
        }

        [Fact]
        public void SavingWithoutNumberOrVendorShowsTheMessageAndSendsNothing()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");

            // Saving an empty new entry shows a message for each missing field and sends no update
            // to the backend.
            var screen = device.Do("tap \"Add Offline Invoice\"", "tap Save");
            Assert.Contains("Invoice Number can not be empty", screen);
            Assert.Contains("Please select vendor", screen);
            Assert.DoesNotContain(backend.Log, l => l.StartsWith("InvoiceOfflineUpdate"));
        }

        [Fact]
        public void EditSubmitAndDeleteEntries()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");

            // With the (empty) settings menu open, the edited details replace the old ones.
            var screen = device.Do("tap GBP-1187", "tap Setting", "tap Tomatoes", "type Quantity 50", "tap ok", "tap Save");
            Assert.Contains("Qty :  50", screen);
            Assert.DoesNotContain("Qty :  40", screen);
            // Exactly one "<GL Sum>" line shows the details were replaced rather than added below
            // the old ones.
            Assert.Single(screen.Split('\n'), "<GL Sum>");
            Assert.Contains("InvoiceOfflineUpdate alice save 3002", backend.Log);

            // Submitting returns to the list with the entry marked Submitted. Reopening it shows
            // only the Info menu and read-only fields.
            screen = device.Do("tap \"Submit Offline Invoice\"");
            Assert.StartsWith("- GBP-1187  Submitted", screen.Split('\n').First(l => l.StartsWith("- GBP-1187")));
            screen = device.Do("tap GBP-1187");
            Assert.Contains("satellite menu: (Info)\n", screen + "\n");
            Assert.Contains("[Invoice Number: GBP-1187] (read-only)", screen);

            // Deleting removes the entry from the list and from the backend. A detail request for
            // id 3001 then answers with Status -1.
            screen = device.Do("back", "tap ACE-20931", "tap Delete");
            Assert.DoesNotContain("ACE-20931", screen);
            Assert.Contains("InvoiceOfflineUpdate alice delete 3001", backend.Log);
            Assert.Equal(-1, backend.Post("InvoiceOfflineDetail", ("AccessToken", backend.TokenOf("alice")), ("InvoiceOfflineId", "3001")).GetProperty("Status").GetInt32());
        }

        [Fact]
        public void AttachmentsOpenInTheViewerOrWithAnotherApp()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");

            // Attachments are listed in a fixed order. An image opens in the viewer, and More
            // hands the file to another app as a file URL under Documents with its MIME type.
            Assert.Contains("2 Attachments\nreceipt photo.png\nACE-20931.pdf", device.Do("tap ACE-20931", "tap \"2 Attachments\""));
            Assert.Contains("<Close>  <More>\n(image: picture, ", device.Do("tap \"receipt photo.png\""));
            Assert.Matches(@"open with another app \(Launch Connection\): file:///.*/Documents/receipt photo\.png type 'image/png'", device.Do("tap More"));
            // A pdf opens in the viewer, which shows its page count and text.
            Assert.Contains("(pdf, 1 page(s): Invoice INV-88101 Total: $512.40)", device.Do("tap Close", "tap \"2 Attachments\"", "tap ACE-20931.pdf"));

            // Tapping a csv attachment hands it straight to another app with type text/csv.
            var screen = device.Do("back", "back", "tap GBP-1187", "tap \"1 Attachment\"", "tap \"delivery lines.csv\"");
            Assert.Matches(@"open with another app \(Launch Connection\): file:///.*/Documents/delivery lines\.csv type 'text/csv'", screen);
        }

        [Fact]
        public void PhotosFromTheCameraAndTheGalleryAreUploadedAndListed()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Offline Invoice Entry");
            device.Do("tap ACE-20931");

            // After attaching, the list gains a third attachment shown as invoice.jpg. The upload
            // log line names entry 3001, type 3 and a file "meter reading.jpg".
            var screen = device.Do("tap \"Add Attachment\"", "tap \"Take a picture\"", "type invoice \"meter reading\"", "tap Attach");
            Assert.Contains("invoice.jpg", device.Do("tap \"3 Attachments\""));
            Assert.Contains(backend.Log, l => l.StartsWith("FileUpload alice upload type 3 3001 ") && l.Contains("meter reading.jpg"));

            // Without a connection the upload fails with the message, and the busy overlay goes away.
            screen = device.Do("tap \"Add Attachment\"", "tap \"Take a picture\"", "network off", "tap Ok", "tap Attach");
            Assert.DoesNotContain("the app failed", screen);
            Assert.Contains("Hang tight, Procure is trying to connect.", screen);
            Assert.DoesNotContain("(busy)", screen);
            device.Do("tap Ok", "network on");

            // A gallery pick attaches without any typing and appears as the fourth attachment.
            screen = device.Do("tap \"Add Attachment\"", "tap \"Select a picture\"", "tap Attach");
            Assert.Contains("IMG_0001.png", device.Do("tap \"4 Attachments\""));
        }
    }
}
