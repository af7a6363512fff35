/*
 * Gives vendor facility codes their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class VendorFacilityCodeViewModel : MasterDbModel
    {
        public VendorFacilityCodeViewModel()
        {
        }
    }
}
