/*
 * Calls the app's model classes and Util directly instead of through a device. It covers offline
 * invoice validation and totals, the hundredths properties of quantities and prices, equality of
 * recurring order lines, and the wording of attachment counts. The static constructor points HOME
 * at a fresh temporary folder before any test in this class runs, so code that touches the device
 * database works apart from other runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Procure;
using Procure.Models;
using Xunit;

namespace Procure.Tests
{
    // The app's own rules that the jobs rest on, called directly.
    public class RuleTests
    {
        static RuleTests()
        {
            // Cache and the offline item touch the device's database: keep it in a folder of the test's own.
            var home = Path.Combine(Path.GetTempPath(), "procure-rules-" + Guid.NewGuid().ToString("N"));
            // Creates the Documents subfolder under the new HOME before any code writes into it.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        /// <summary>
        /// Builds an item that is valid by default: non-empty code, unit 1 and GL 7. Tests break a
        /// single field to make it invalid.
        /// </summary>
        static InvoiceDetailOfflineItem Item(string code, decimal qty, decimal price, long glId = 7)
            => new InvoiceDetailOfflineItem { ItemCode = code, UmID = 1, GlId = glId, Qty = qty, Price = price };

        [Fact]
        public void OfflineInvoiceValidateDropsInvalidItemsAndTotalsTheRest()
        {
            // The second item has no code and the third has GL 0, so Validate keeps only the
            // first.
            var invoice = new InvoiceDetailOfflineResult
            {
                Code = "INV-1", FacilityID = 2, VendorID = 3, TotalTax = 1.50M, Sac = 2M,
                Items = new List<InvoiceDetailOfflineItem> { Item("A", 2, 10.005M), Item("", 1, 5), Item("C", 1, 4, glId: 0) }
            };

            // An empty string from Validate means it found no problem.
            Assert.Equal(string.Empty, invoice.Validate());
            Assert.Single(invoice.Items);
            // Price 10.005 is counted as 10.01 per unit, so the total is 2 × 10.01 + 1.50 tax + 2
            // sac = 23.52.
            Assert.Equal(2 * 10.01M + 1.50M + 2M, invoice.Total);
        }

        [Fact]
        public void OfflineInvoiceValidateNamesEachMissingField()
        {
            // Code, facility and vendor are left unset. The single item has price 0, and the
            // message still asks for a line item.
            var invoice = new InvoiceDetailOfflineResult { Items = new List<InvoiceDetailOfflineItem> { Item("A", 1, 0) } };

            var message = invoice.Validate();

            Assert.Contains("Invoice Number can not be empty", message);
            Assert.Contains("Please select facility", message);
            Assert.Contains("Please select vendor", message);
            Assert.Contains("Please add atleast one line item", message);
        }

        [Fact]
        public void DecimalPartsOfOfflineItemsAndOrderLinesAreHundredthsInAnyCulture()
        {
            var item = Item("A", 1.05M, 1.05M);
            // 1.05 gives 5 hundredths. 2.125 gives 12, so the third decimal is cut, not rounded.
            Assert.Equal(5, item.QtyDecimalPart);
            Assert.Equal(5, item.PriceDecimalPart);
            Assert.Equal(12, Item("A", 2.125M, 1).QtyDecimalPart);

            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under a culture that writes decimals with a comma, the parts must come out the
                // same.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                item = Item("A", 3.25M, 7.5M);
                Assert.Equal(25, item.QtyDecimalPart);
                Assert.Equal(50, item.PriceDecimalPart);
                // Setting the hundredths to 40 replaces only the fraction of 7.5, giving 7.40.
                // Likewise 12.5 reads 50, and setting 75 gives 12.75.
                item.PriceDecimalPart = 40;
                Assert.Equal(7.40M, item.Price);

                var line = new OrderDetail { Quantity = 12.5M };
                Assert.Equal(50, line.DecimalPart);
                line.DecimalPart = 75;
                Assert.Equal(12.75M, line.Quantity);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void RecurringOrderLineEqualsOnlyALineOfTheSameGlAndQuantity()
        {
            // Equal only when GL and cart quantity match: quantity 5 against 4 is unequal. Null or
            // a string returns false rather than throwing.
            var line = new RecurringCartDetailsLiteViewModel { ID = 1, GlId = 7, CartQuantity = 4 };

            Assert.True(line.Equals(new RecurringCartDetailsLiteViewModel { ID = 1, GlId = 7, CartQuantity = 4 }));
            Assert.False(line.Equals(new RecurringCartDetailsLiteViewModel { ID = 1, GlId = 7, CartQuantity = 5 }));
            Assert.False(line.Equals(null));
            Assert.False(line.Equals("7"));
        }

        [Theory]
        [InlineData(0, "No Attachments")]
        [InlineData(1, "1 Attachment")]
        [InlineData(3, "3 Attachments")]
        public void FormatNumberCountsInWords(int count, string expected)
        {
            // Zero gives "No" plus the plural, one gives the singular, and larger counts give the
            // number plus the plural.
            Assert.Equal(expected, Util.FormatNumber(count, "Attachment"));
        }
    }
}
