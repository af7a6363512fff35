/*
 * Gives CartsLiteViewModel a second type name without adding any members.
 */
namespace Procure.Models
{
    public class CartsViewModel : CartsLiteViewModel
    {
    }
}
