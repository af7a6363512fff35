/*
 * Describes an invoice query or action: the invoice id, a page window, a note, approve, hold and
 * release flags, and search criteria. The constructor fills the access token and the paging values
 * from the shared Cache, using the title passed in as the key.
 */
using System;
using System.Collections.Generic;

namespace Procure.Requests
{
    public class InvoiceRequest : PPRequest, IRequest
    {
        public long InvoiceId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public string Note { get; set; }
        public bool IsApproval { get; set; }
        public bool IsHold { get; set; }
        public bool IsRelease { get; set; }
        public string SearchCode { get; set; }
        public int SearchType { get; set; }

        public InvoiceRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            // Page and PageSize come from the paging entry Cache returns for this title; each line
            // looks that entry up separately.
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
        }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
