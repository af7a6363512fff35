/*
 * Order is 0, the default; the other kinds are OrderDetail, Invoice and InvoiceDetail.
 */
namespace Procure.Requests
{
    public enum StausHistoryRequestType
    {
        Order,
        OrderDetail,
        Invoice,
        InvoiceDetail
    }
}
