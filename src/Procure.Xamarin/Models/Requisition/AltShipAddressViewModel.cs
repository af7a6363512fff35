/*
 * Gives alternate ship addresses their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class AltShipAddressViewModel : MasterDbModel
    {
        public AltShipAddressViewModel()
        {
        }
    }
}
