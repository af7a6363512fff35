/*
 * Holds the filters for searching offline invoices (code, date range, facility, status, vendor and
 * a reference) plus a page window. The constructor seeds the token and paging from Cache, using
 * the title to select the paging entry, and copies the date range Cache holds at that moment.
 * Callers then set the remaining filters.
 */
using System;
using System.Collections.Generic;

namespace Procure.Requests
{
    public class InvoiceOfflineSearchRequest : PPRequest, IRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public string Code { get; set; }
        public DateTime InvoiceStartDate { get; set; }
        public DateTime InvoiceEndDate { get; set; }
        public long FacilityID { get; set; }
        public long StatusID { get; set; }
        public long VendorID { get; set; }
        public string Ref1 { get; set; }

        public InvoiceOfflineSearchRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            this.Page = Cache.Instance.GetOrSetPaging(title).Page;
            this.PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
            // DateTime is a value type, so later changes to Cache's dates do not reach a request
            // that has already been built.
            InvoiceStartDate = Cache.Instance.StartDate;
            InvoiceEndDate = Cache.Instance.EndDate;
        }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
