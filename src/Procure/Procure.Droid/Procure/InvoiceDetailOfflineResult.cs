/*
 * Holds an offline invoice header with its line items and attachments. Validate checks the header
 * fields, removes line items that fail their own Validate, and recomputes Total from what remains.
 * AttachmentResult works out its own type from whichever owner id is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Procure
{
    public class InvoiceDetailOfflineResult : MasterDbModel, IValidateData
    {
        public DateTime InvoiceDate { get; set; }
        public long FacilityID { get; set; }
        public string FacilityName { get; set; }
        public long VendorID { get; set; } 
        public string VendorName { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        public decimal TotalTax { get; set; }
        public decimal Sac { get; set; }
        public List<AttachmentResult> Attachments { get; set; }
        public List<InvoiceDetailOfflineItem> Items { get; set; }
        public decimal Total { get; set; }

        public InvoiceDetailOfflineResult()
        {
            // Defaults the date to the current local time.
            InvoiceDate = DateTime.Now;
        }

        public string Validate()
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(Code))
            {
                sb.AppendLine("Invoice Number can not be empty");
            }
            if (FacilityID == 0)
            {
                sb.AppendLine("Please select facility");
            }
            if (VendorID == 0)
            {
                sb.AppendLine("Please select vendor");
            }

            // Invalid items are collected here and removed after the loop, because List.ForEach
            // throws if the list changes while it runs.
            List<InvoiceDetailOfflineItem> itemsToRemove = new List<InvoiceDetailOfflineItem>();
            var _total = 0.0M;
            // A null Items list is skipped here, and itemsToRemove then stays empty, so the
            // removal below never touches the null list.
            Items?.ForEach(item =>
            {
                if(!string.IsNullOrEmpty(item.Validate()))
                {
                    itemsToRemove.Add(item);
                }
                else
                {
                    // For example, valid items of 10 and 5 with TotalTax 1.5 and Sac 0.5 give a
                    // Total of 17.
                    _total += item.Total;
                }
            });
            _total += TotalTax;
            _total += Sac;
            // lets remove items which are not valid
            itemsToRemove.ForEach(itm => Items.Remove(itm));
            // If every item was invalid, the list is now empty and only this message is added; the
            // items' own messages are not included.
            if (Items == null || Items.Count == 0)
            {
                sb.AppendLine("Please add atleast one line item");
            }

            // Total is set, and invalid items stay removed, even when validation fails.
            Total = _total;

            return sb.ToString();
        }
    }

    public class AttachmentResult : MasterDbModel
    {
        public long CartID { get; set; }
        public long OrderID { get; set; }
        public long OffLineOrderID { get; set; }
        public long InvoiceID { get; set; }
        public long OffLineInvoiceID { get; set; }
        public string FilePath { get; set; }
        public byte[] File { get; set; }

        /// <summary>
        /// The first positive id wins, in the order Cart, Order, OfflineOrder, Invoice,
        /// OfflineInvoice; if none is positive, the type is Invoice.
        /// </summary>
        public AttachmentsType AttachmentsType
        {
            get
            {
                AttachmentsType _type = AttachmentsType.Invoice;
                if(CartID > 0)
                {
                    _type = AttachmentsType.Cart;
                }
                else if(OrderID > 0)
                {
                    _type = AttachmentsType.Order;
                }
                else if(OffLineOrderID > 0)
                {
                    _type = AttachmentsType.OfflineOrder;
                }
                else if(InvoiceID > 0)
                {
                    _type = AttachmentsType.Invoice;
                }
                else if(OffLineInvoiceID > 0)
                {
                    _type = AttachmentsType.OfflineInvoice;
                }

                return _type;
            }
        }
    }
}
