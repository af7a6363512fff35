/*
 * Queries carts by id, owner flag, facility and vendor. The constructor seeds the token and the
 * page window for the title from Cache.
 */
namespace Procure.Requests
{
    public class CartRequest : PPRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long CartId { get; set; }
        public bool My { get; set; }
        public long FacilityId { get; set; }
        
        public long VendorId { get; set; }

        public CartRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
        }
    }
}
