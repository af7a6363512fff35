/*
 * Builds the payload for saving, submitting or deleting an offline invoice. The copying
 * constructor takes the header fields from an InvoiceDetailOfflineResult and turns its item
 * collection into an indented JSON string, so line items travel as text rather than as objects.
 * IsSubmit and IsDelete start false, and callers set them as needed.
 */
using System;
using System.Collections.Generic;

namespace Procure.Requests
{
    public class InvoiceOfflineUpdateRequest : PPRequest, IRequest
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public DateTime InvoiceDate { get; set; }
        public long FacilityID { get; set; }
        public long VendorID { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        public decimal TotalTax { get; set; }
        public decimal Sac { get; set; }
        /// <summary>
        /// JSON text of the items rather than a typed list; it is filled by the copying
        /// constructor.
        /// </summary>
        public string Items { get; set; }
        public decimal Total { get; set; }
        public bool IsSubmit { get; set; }
        public bool IsDelete { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            throw new NotImplementedException();
        }

        public InvoiceOfflineUpdateRequest()
        {
            // Set explicitly, although false is already the default for bool.
            this.IsSubmit = false;
        }

        public InvoiceOfflineUpdateRequest(InvoiceDetailOfflineResult result)
        {
            this.ID = result.ID;
            this.Code = result.Code;
            this.Name = result.Name;
            this.InvoiceDate = result.InvoiceDate;
            this.FacilityID = result.FacilityID;
            this.VendorID = result.VendorID;
            this.Ref1 = result.Ref1;
            this.Ref2 = result.Ref2;
            this.TotalTax = result.TotalTax;
            this.Sac = result.Sac;
            this.Total = result.Total;
            // Serialised with Newtonsoft.Json using indented formatting, which adds whitespace
            // only. A null Items collection gives the text null.
            this.Items = Newtonsoft.Json.JsonConvert.SerializeObject(result.Items, Newtonsoft.Json.Formatting.Indented);
            this.IsSubmit = false;
            this.IsDelete = false;
        }
    }
}
