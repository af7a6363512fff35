/*
 * Models one invoice line with its GL assignment and compares lines by Id, Quantity and the GL
 * fields.
 */
using System;

namespace Procure.Models
{
    public class InvoiceDetail : BaseGLModel
    {
        public long Id { get; set; }
        public string ItemNo { get; set; }
        public string ItemName { get; set; }
        public decimal Quantity { get; set; }
        public string Price { get; set; }
        public string Cost { get; set; }
        public string Tax { get; set; }
        public bool IsSplitGL { get; set; }
        public long GlAssignmentID { get; set; }

        /// <summary>
        /// The GL is shown only for lines that are not split across several GL codes.
        /// </summary>
        public bool ShowGL { get { return !IsSplitGL; } }

        public InvoiceDetail() { }

        public override bool Equals(object obj)
        {
            var detail = obj as InvoiceDetail;
            // Only Id, Quantity, Gl and GlId are compared, so changes to price, cost or tax do not
            // make two lines unequal.
            if (detail != null)
                return detail.Id == Id && detail.Quantity == Quantity && detail.Gl == Gl && detail.GlId == GlId;

            // Anything that is not an InvoiceDetail falls back to the base Equals.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
