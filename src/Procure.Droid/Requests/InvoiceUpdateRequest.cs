/*
 * Request bodies for the two update calls. Each adds parallel string arrays to PPRequest: ids with
 * dates and statuses, or detail ids with GL ids for one invoice.
 */
using Procure.Requests;

namespace Procure
{
    public class InvoiceUpdateRequest : PPRequest
    {
        public string[] Ids { get; set; }
        public string[] Dates { get; set; }
        public string[] Statuses { get; set; }
    }

    public class InvoiceDetailUpdateRequest : PPRequest
    {
        public long InvoiceId { get; set; }
        public string[] Ids { get; set; }
        public string[] Gls { get; set; }

    }
}
