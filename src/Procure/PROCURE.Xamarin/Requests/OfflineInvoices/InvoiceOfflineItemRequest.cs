/*
 * Describes one offline invoice item: code, name, GL id, unit-of-measure id, price and a
 * whole-number quantity. There is no constructor, so AccessToken stays null until a caller sets
 * it.
 */
using System;
using System.Collections.Generic;

namespace Procure.Requests
{
    public class InvoiceOfflineItemRequest : PPRequest, IRequest
    {
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public long GlID { get; set; }
        public long UmID { get; set; }
        public decimal Price { get; set; }
        public int Qty { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }
    }
}
