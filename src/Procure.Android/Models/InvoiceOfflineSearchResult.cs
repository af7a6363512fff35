/*
 * Holds one offline invoice row for display: plain fields, plus two read-only strings built from
 * InvoiceDate and Total, with copy and equality that extend the base class's own.
 */
using System;

namespace Procure
{
    public class InvoiceOfflineSearchResult : MasterDbModel, ICanDeepCopy<InvoiceOfflineSearchResult>
    {
        public string User { get; set; }
        public string FacilityName { get; set; }
        public string VendorName { get; set; }
        public DateTime InvoiceDate { get; set; }
        /// <summary>
        /// Uses M/d/yyyy with no zero padding, so 5 January 2024 shows as 1/5/2024 when the current
        /// culture's date separator is a slash.
        /// </summary>
        public string Date { get { return $"{InvoiceDate:M/d/yyyy}"; } }
        public decimal Total { get; set; }
        /// <summary>
        /// The C format follows the current culture's currency, e.g. 12.5 shows as "Total: $12.50"
        /// under en-US.
        /// </summary>
        public string TotalString { get { return $"Total: {Total:C}"; } }
        public string Status { get; set; }

        /// <summary>
        /// Copies the base state first, then the stored fields; Date and TotalString are computed,
        /// so they follow the copied values.
        /// </summary>
        public void DeepCopy(InvoiceOfflineSearchResult objectToCopy)
        {
            base.DeepCopy(objectToCopy);
            User = objectToCopy.User;
            FacilityName = objectToCopy.FacilityName;
            VendorName = objectToCopy.VendorName;
            InvoiceDate = objectToCopy.InvoiceDate;
            Total = objectToCopy.Total;
            Status = objectToCopy.Status;
        }

        /// <summary>
        /// The hash uses only base state; objects that differ only in this class's fields share a
        /// hash, which Equals still separates.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var result = obj as InvoiceOfflineSearchResult;

            // Null or any other type is unequal before the base comparison runs.
            if (result == null) { return false; }

            return base.Equals(obj) &&
                 User == result.User &&
                 FacilityName == result.FacilityName &&
                 VendorName == result.VendorName &&
                 InvoiceDate.Equals(result.InvoiceDate) &&
                 Total == result.Total &&
                 Status == result.Status;
        }
    }
}
