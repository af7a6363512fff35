/*
 * Gives lightweight facility records their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class FacilityLiteViewModel : MasterDbModel
    {
        public FacilityLiteViewModel()
        {
        }
    }
}
