/*
 * Describes an order query or approval action: a page window, an order id, approved and denied id
 * lists held as strings, flags, a note and a search code. The constructor sets the id lists and
 * the search code to empty strings and reads the token and paging for the given title from Cache.
 */
using System;
using System.Collections.Generic;
namespace Procure.Requests
{
    public class OrderRequest : PPRequest, IRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long OrderId { get; set; }
        public string ApprovedIds { get; set; }
        public string DeniedIds { get; set; }
        public bool IsApproval { get; set; }
        public bool IsDeny { get; set; }
        public string Note { get; set; }
        public string SearchCode { get; set; }

        public OrderRequest(string title)
        {
            SearchCode = string.Empty;
            // Empty rather than null, so callers can append to these strings or test them without
            // null checks.
            ApprovedIds = DeniedIds = string.Empty;
            this.AccessToken = Cache.Instance.AccessToken;
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
        }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
