/*
 * Defines a master-data record that extends MasterDbModel with one extra string, HiddenCode.
 */
namespace Procure.Models
{
    public class GLCodeViewModel : MasterDbModel
    {
        public string HiddenCode { get; set; }
    }
}
