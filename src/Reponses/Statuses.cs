/*
 * Int result codes. Zero means success, positive values name a result kind from 1 to 22, and
 * negative values in hundreds mark invoice action errors.
 */
namespace Procure.Reponses
{
    public enum Statuses : int
    {
        /// <summary>
        /// Default and Ok share 0, so they compare equal and only one name comes back from
        /// ToString.
        /// </summary>
        Default = 0,
        Ok = 0,
        InvoiceTypeResult = 1,
        InvoiceDetailTypeResult = 2,
        OrderTypeResult = 3,
        OrderDetailTypeResult = 4,
        InvoiceListResult = 5,
        InvoiceDetailListResult = 6,
        OrderListResult = 7,
        OrderDetailListResult = 8,
        StatusHistoryListResult = 9,
        InvoiceOfflineListResult = 10,
        InvoiceDetailOfflineListResult = 11,
        RecurringCartsList = 12,
        RecurringCartDetailsList = 13,
        RecurringCartSave = 14,
        RecurringCartOrder = 15,
        RecurringCartDelete = 16,
        CartsList = 17,
        CartDetailsList = 18,
        CartSave = 19,
        CartDelete = 20,
        CartCheckout = 21,
        CartOrder = 22,
        ApproveInvoiceError = -200,
        HoldInvoiceError = -300,
        ReleaseInvoiceError = -400,
        SubmitOfflineInvoiceError = -500
    }
}
