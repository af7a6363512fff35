/*
 * Carries one cart line for display: stored price, quantity and unit fields, computed text for
 * price per unit and line cost, and an equality defined by GL assignment and quantity.
 */
using System;

namespace Procure.Models
{
    public class CartDetailsLiteViewModel : BaseGLBudgetModel
    {
        public long ID { get; set; }
        public string ProductCode { get; set; }
        public decimal ProductPrice { get; set; }
        public string UnitMeasureCode { get; set; }
        public string ProductName { get; set; }
        public double Total { get; set; }
        public decimal MinQuantity { get; set; }
        public long CartID { get; set; }
        public decimal CartQuantity { get; set; }
        public decimal IncQuantity { get; set; }
        public bool IsSplitGL { get; set; }
        public DateTime PriceExpDate { get; set; }
        public bool ShowGL => !IsSplitGL;

        public string PricePerUnit
        {
            get
            {
                // Uses default decimal formatting; price 2.5 with unit EA gives "2.5/EA".
                return string.Format("{0}/{1}", ProductPrice, UnitMeasureCode);
            }
        }

        public string FormattedCost
        {
            get
            {
                // Computed from quantity times price, not from Total; for example 3 × 2.50 = 7.50,
                // shown with the current culture's currency symbol and two decimals.
                return (CartQuantity * ProductPrice).ToString("C2");
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as CartDetailsLiteViewModel;

            if (item == null)
            {
                return false;
            }

            // Ignores ID and product, so two lines with the same GlId and CartQuantity compare
            // equal even for different products.
            return GlId == item.GlId && CartQuantity == item.CartQuantity;
        }
    }
}
