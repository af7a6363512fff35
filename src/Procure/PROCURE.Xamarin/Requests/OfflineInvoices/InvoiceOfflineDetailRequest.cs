/*
 * Asks for one offline invoice by id. The constructor copies the current access token from Cache.
 */
using System;
using System.Collections.Generic;
namespace Procure.Requests
{
    public class InvoiceOfflineDetailRequest : PPRequest, IRequest
    {
        public long InvoiceOfflineId { get; set; }

        public InvoiceOfflineDetailRequest()
        {
            this.AccessToken = Cache.Instance.AccessToken;
        }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
