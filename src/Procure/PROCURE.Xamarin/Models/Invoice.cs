/*
 * Models an invoice row whose numeric status is also shown as text and whose equality rests on a
 * few key fields. StatusString and Equals hold the only logic; the other members are plain
 * properties.
 */
using System;

namespace Procure.Models
{
    public class Invoice : BaseModel
    {
        public long Id { get;set; }
        public string Code { get;set; }
        public string Order { get; set; }
        public string Location { get; set; }
        public long FacilityID { get; set; }
        public string Vendor { get; set; }
        public string Date { get; set; }
        public string RecievingDate { get;set; }
        public string Total { get;set; }
        public string Sac { get;set; }
        public short Status { get;set; }
        public string StatusDef { get; set; }

        public string StatusString 
        { 
            get 
            {
                // Casts Status to ReceivingStatusType and turns underscores in the member name
                // into spaces. A number with no matching member prints as the number itself.
                return ((ReceivingStatusType)Status).ToString().Replace("_", " "); 
            } 
        }

        public override bool Equals(object obj)
        {
            var invoice = obj as Invoice;
            if (invoice == null)
            {
                return false;
            }
            // Two invoices are equal when Id, Code and Status match and their receiving dates fall
            // on the same calendar day, ignoring the time of day. Both strings are parsed with the
            // current culture: a null string becomes DateTime.MinValue, and text that cannot be
            // parsed throws FormatException.
            return invoice.Id == Id 
                   && invoice.Code == Code 
                   && invoice.Status == Status 
                   && Convert.ToDateTime(invoice.RecievingDate).Date == Convert.ToDateTime(RecievingDate).Date;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
