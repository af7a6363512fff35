/*
 * Models one line of a recurring cart, holding product, vendor and pricing details and text
 * formatted for display. PricePerUnit and FormattedCost build strings from the price, quantity and
 * unit code. Equals treats two lines as the same when their GL id and cart quantity match.
 */
namespace Procure.Models
{
    public class RecurringCartDetailsLiteViewModel : BaseGLModel
    {
        public long ID { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string VendorName { get; set; }
        public string MFGBrandFormat { get; set; }
        public string CategoryFormat { get; set; }
        public string UnitMeasureCode { get; set; }
        public decimal ProductPrice { get; set; }
        public decimal MinQuantity { get; set; }
        public long CartID { get; set; }
        public decimal CartQuantity { get; set; }
        public decimal IncQuantity { get; set; }
        public bool IsDecimalQuantity { get; set; }
        public bool IsSplitGL { get; set; }
        public string PricePerUnit
        {
            get
            {
                // Uses the decimal's default formatting, so ProductPrice 2.50 with UnitMeasureCode
                // "EA" gives "2.50/EA".
                return $"{ProductPrice}/{UnitMeasureCode}";
            }
        }

        public string FormattedCost
        {
            get
            {
                // Line total in the current culture's currency format with two decimals. For
                // example, quantity 3 at price 2.50 gives 7.50 with the currency symbol.
                return (CartQuantity * ProductPrice).ToString("C2");
            }
        }

        /// <summary>
        /// The GL is shown only when the line is not split across GL codes.
        /// </summary>
        public bool ShowGL { get { return !IsSplitGL; } }
        public RecurringCartDetailsLiteViewModel() { }

        public override bool Equals(object obj)
        {
            var detail = obj as RecurringCartDetailsLiteViewModel;
            // Only GlId and CartQuantity are compared, so in a change-tracking list a line counts
            // as edited only when its GL or quantity changes.
            return detail != null && GlId == detail.GlId && CartQuantity == detail.CartQuantity;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
