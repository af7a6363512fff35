/*
 * Models one order line and exposes its quantity split into a whole part and hundredths for
 * editing. DecimalPart reads the digits after the point in Quantity and writes back by replacing
 * them, so both properties describe the same value. Equals compares Id, Quantity and the GL
 * fields.
 */
using System;
using System.Globalization;
using System.Linq;
namespace Procure.Models
{
    public class OrderDetail : BaseGLBudgetModel
    {
        /// <summary>
        /// Overwritten by every read of DecimalPart, so it never holds a value independent of
        /// Quantity.
        /// </summary>
        private int _decimalPart;
        public long Id { get; set; }
        public string ItemNo { get; set; }
        public string ItemName { get; set; }
        public decimal Quantity { get; set; }
        public string Cost { get; set; }
        public string Price { get; set; }
        public bool IsDecimalQuantity { get; set; }
        public bool IsSplitGL { get; set; }
        public long GLAssignmentID { get; set; }

        public bool ShowGL { get { return !IsSplitGL; } }

        public int DecimalPart 
        { 
            get
            {
                // The invariant culture keeps the separator a point whatever the device language
                // is.
                var split = Quantity.ToString(CultureInfo.InvariantCulture).Split('.');
                if (split.Count() > 1)
                {
                    // Reads the fraction digits as a whole number. For example, 2.25 gives 25, 2.5
                    // gives 5 and then 50 below, and 2 gives 0 through the else branch. Trailing
                    // zeros kept in the decimal's scale count, so 2.50 gives 50, while three
                    // digits, as in 2.125, give 125 unscaled.
                    _decimalPart = Convert.ToInt32(split[1]);
                    // If it's like 2.1
                    if (split[1].Length == 1)
                        _decimalPart = _decimalPart * 10;
                }
                else
                    _decimalPart = 0;

                return _decimalPart;
            }
            set 
            {
                _decimalPart = value;

                // Keeps the whole part of Quantity and adds value hundredths. With Quantity 2.25
                // and value 40 the result is 2 + 0.40 = 2.40.
                this.Quantity = Convert.ToDecimal(Quantity.ToString(CultureInfo.InvariantCulture).Split('.')[0]) +  value/ (decimal)100;
            }
        }

        public string CostQuantityPrice
        {
            get
            {
                // Builds the text from the stored strings without calculating anything, giving
                // "price * quantity = cost".
                return $"{Price} * {Quantity} = {Cost}";
            }
        }
        public OrderDetail() { }

        public override bool Equals(object obj)
        {
            var detail = obj as OrderDetail;
            if (detail == null)
            {
                return false;
            }
            // A null or non-OrderDetail argument gives false; otherwise only Id, Quantity, Gl and
            // GlId are compared.
            return detail.Id == Id && detail.Quantity == Quantity && detail.Gl == Gl && detail.GlId == GlId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
