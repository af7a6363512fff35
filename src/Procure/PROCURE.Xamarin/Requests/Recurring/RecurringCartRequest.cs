/*
 * Queries recurring carts by id, owner flag, name or facility. The constructor reads the token
 * from Cache, along with the page window for the given title.
 */
namespace Procure.Requests
{
    public class RecurringCartRequest : PPRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long RecurringCartId { get; set; }
        public bool My { get; set; }
        public string Name { get; set; }
        public long Facility { get; set; }

        public RecurringCartRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
        }
    }
}
