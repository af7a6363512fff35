/*
 * Bundles what a checkout needs in one object: the cart, job, shipping methods and alternate
 * addresses, delivery schedules and cutoff, approval state and text, and future-order limits. It
 * also carries vendor facility codes, messages and validation flags. It holds data only, with no
 * logic of its own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Procure.Models
{
    public class CheckoutViewModel
    {
        public CartsViewModel CartViewModel { get; set; }
        public bool GLCodeHidden { get; set; }
        public JobViewModel Job { get; set; }
        public bool IsValidQuantity { get; set; }
        public bool HasDiscontinuedProduct { get; set; }
        public bool AllowsAlternateShipping { get; set; }
        public bool NeedsApproval { get; set; }
        public AltShipAddressViewModel[] AltShip { get; set; }
        public ShipMethodViewModel[] ShipMethods { get; set; }
        public bool IsRtiVpt { get; set; }
        public DateTime[] Schedules { get; set; }
        public DateTime VendorDeliveryScheduleASAP { get; set; }
        public DateTime VendorDeliveryCutoffTime { get; set; }
        public String ApprovalText { get; set; }
        public String[] Messages { get; set; }
        public DateTime MaxFutureOrderDate { get; set; }
        public Boolean AllowFutureOrder { get; set; }
        public bool CartItemsEmpty { get; set; }
        public VendorFacilityCodeViewModel[] VendorFacilityCodes { get; set; }
        public long[] CartDetailWithInvlaidGls { get; set; }
    }
}
