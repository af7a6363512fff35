/*
 * Describes an update to a cart: details text, two reference strings, a total, a vendor facility
 * code, future and delivery dates, an integer action and an alternate ship address id. The
 * constructor seeds the token and page window from Cache for the given title. The DateTime fields
 * stay at DateTime.MinValue until set.
 */
using System;
namespace Procure.Requests
{
    public class CartUpdateRequest : PPRequest
    {
        public long CartId { get; set; }
        public string Details { get; set; }
        public string R1 { get; set; }
        public string R2 { get; set; }
        public decimal Total { get; set; }
        public string VendorFacilityCode { get; set; }
        public DateTime FutureDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public int Action { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long AltShipID { get; set; }

        public CartUpdateRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
        }
    }
}
