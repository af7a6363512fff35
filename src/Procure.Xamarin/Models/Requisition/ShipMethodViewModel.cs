/*
 * Gives ship methods their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class ShipMethodViewModel : MasterDbModel
    {
        public ShipMethodViewModel()
        {
        }
    }
}
