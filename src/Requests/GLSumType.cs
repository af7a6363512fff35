/*
 * Cart starts at 1, making Order 2, Invoice 3 and OfflineInvoice 4.
 */
namespace Procure.Requests
{
    public enum GLSumType
    {
        Cart = 1,
        Order,
        Invoice,
        OfflineInvoice
    }
}
