/*
 * Bundles the approval text, the attachment list and the paged invoice lines for one invoice.
 */
using System.Collections.Generic;
namespace Procure.Models
{
    public class InvoiceDetailResult
    {
        public string ApprovalText { get; set; }
        public System.Collections.Generic.List<AttachmentResult> Attachments { get; set; }
        public ResultList<InvoiceDetail> InvoiceDetails { get; set; }
    }
}
