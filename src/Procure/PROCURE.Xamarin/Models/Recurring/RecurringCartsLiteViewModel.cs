/*
 * Summarises a recurring cart: who selected it, its facility and its total, with the total also
 * available as formatted text.
 */
namespace Procure.Models
{
    public class RecurringCartsLiteViewModel : MasterDbModel
    {
        public string SelectedBy { get; set; }
        public FacilityResult Facility { get; set; }
        public decimal CartTotal { get; set; }

        public string FormattedTotal
        {
            // Currency format with two decimals in the current culture.
            get { return CartTotal.ToString("C2"); }
        }
    }
}
