/*
 * Models one invoice line entered offline, with item, unit of measure, price and quantity, and
 * derives a display total and a price-per-unit label from them. The price and quantity can each be
 * read or set as an integer part plus a two-digit fraction, so either half can be edited on its
 * own. The step sizes come from the shared Cache.Instance. Validate reports missing required
 * fields, and the offline invoice uses it to decide which lines to keep.
 */
using System;
using System.Globalization;
using System.Text;

namespace Procure
{
    public class InvoiceDetailOfflineItem : BaseGLModel, IValidateData, IConfigureIncreamenter
    {
        int _qtyDecimalPart;
        int _priceDecimalPart;
        double _decimalIncreaseBy;
        double _increaseBy;

        public long ID { get; set; }
        public long InvoiceOfflineID { get; set; }                  
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public long UmID { get; set; }
        public string UmCode { get; set; }
        public decimal Price { get; set; }
        public decimal Qty { get; set; }
        public bool IsSplitGL { get; set; }
        /// <summary>
        /// Getter takes the first two fraction digits as an integer: Qty 3.5 gives "5", padded to
        /// "50", so 50; Qty 2.125 gives 12, and later digits are dropped.
        /// </summary>
        public int QtyDecimalPart
        {
            get
            {
                var qtyAmount = Qty.ToString(CultureInfo.InvariantCulture).Split('.');
                if (qtyAmount.Length > 1)
                {
                    _qtyDecimalPart = Convert.ToInt32(qtyAmount[1].PadRight(2, '0').Substring(0, 2));
                }
                else
                    _qtyDecimalPart = 0;

                return _qtyDecimalPart;
            }
            set
            {
                _qtyDecimalPart = value;

                // Keeps the integer digits and replaces the fraction with value/100, so Qty 3.57
                // set to 25 becomes 3.25; a value of 150 becomes 3 + 1.5 = 4.5.
                Qty = Convert.ToDecimal((Qty.ToString(CultureInfo.InvariantCulture)).Split('.')[0]) + ((decimal)value / 100);
            }
        }

        public string TotalFormatted => $"{Total:C2}";
        public string PricePerUnit => $"{Price:C2}/{UmCode}";
        public bool ShowGL => !IsSplitGL;
        /// <summary>
        /// Only Price is rounded, to two places away from zero: Price 1.005 becomes 1.01, so Qty 2
        /// gives 2.02.
        /// </summary>
        public decimal Total => (Qty * decimal.Round(Price, 2, MidpointRounding.AwayFromZero));

        // we need to break price in decimal part and integer part
        // bcoz price can have decimal value but when using a divider, we can give decimal of 10 only
        public int PriceDecimalPart
        {
            get
            {
                var priceAmount = Price.ToString(CultureInfo.InvariantCulture).Split('.');
                if (priceAmount.Length > 1)
                {
                    // Same two-digit split as the quantity: Price 12.3 yields 30.
                    _priceDecimalPart = Convert.ToInt32(priceAmount[1].PadRight(2, '0').Substring(0, 2));
                }
                else
                    _priceDecimalPart = 0;

                return _priceDecimalPart;
            }
            set
            {
                _priceDecimalPart = value;

                Price = Convert.ToDecimal((Price.ToString(CultureInfo.InvariantCulture)).Split('.')[0]) + ((decimal)value / 100);
            }
        }

        public double IncreaseBy
        {
            get
            {
                // Rereads the shared cache on every get, so it returns the cache value rather than
                // the last one assigned.
                _increaseBy = Cache.Instance.IncreaseBy;
                return _increaseBy;
            }
            set
            {
                _increaseBy = value;
            }
        }

        public double DecimalIncreaseBy
        {
            get
            {
                _decimalIncreaseBy = Cache.Instance.DecimalIncreaseBy;
                return _decimalIncreaseBy;
            }

            set
            {
                _decimalIncreaseBy = value;
            }
        }

        public InvoiceDetailOfflineItem()
        {
            UmID = 0;
            // UmID 0 marks no unit chosen, which Validate reports, and UmCode holds placeholder
            // text until then.
            UmCode = "Select UM";
            _increaseBy = Cache.Instance.IncreaseBy;
            _decimalIncreaseBy = Cache.Instance.DecimalIncreaseBy;
        }

        /// <summary>
        /// Returns one line per problem, or an empty string when the item is valid; a negative
        /// price passes.
        /// </summary>
        public string Validate()
        {
            var sb = new StringBuilder();

            if(string.IsNullOrEmpty(ItemCode))
            {
                sb.AppendLine("Item code can not be empty");
            }

            if(UmID == 0)
            {
                sb.AppendLine("Unit of measure needs to be selected");
            }

            if(GlId == 0)
            {
                sb.AppendLine("Gl code needs to be selected");
            }

            if(Price == 0.00M)
            {
                sb.AppendLine("Price can not be zero");
            }

            return sb.ToString();
        }   
    }
}
