/*
 * Gives vendors their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class VendorViewModel : MasterDbModel
    {
        public VendorViewModel()
        {
        }
    }
}
