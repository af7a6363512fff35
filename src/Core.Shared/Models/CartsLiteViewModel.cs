/*
 * Describes one cart with its user, vendor, facility, references, delivery date and line items,
 * and formats its total as currency.
 */
using System;

namespace Procure.Models
{
    public class CartsLiteViewModel : MasterDbModel
    {
        public CartDetailsLiteViewModel[] Details;
        public string UserName { get; set; }
        public FacilityLiteViewModel Facility { get; set; }
        public VendorViewModel Vendor { get; set; }
        public decimal Total { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string VendorFacilityCode { get; set; }
        public DateTime DeliveryDate { get; set; }
        /// <summary>
        /// Stored separately from Details; nothing here keeps it in step with the array's length.
        /// </summary>
        public long DetailsCount { get; set; }

        public string FormattedTotal
        {
            get
            {
                // A Total of 12.5 renders in the current culture's currency with two decimals,
                // such as "$12.50" under en-US.
                return Total.ToString("C2");
            }
        }
    }
}
