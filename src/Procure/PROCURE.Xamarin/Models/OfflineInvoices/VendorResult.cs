/*
 * Vendor master record extending MasterDbModel with an IsOffline flag.
 */
namespace Procure.Models
{
    public class VendorResult : MasterDbModel
    {
        public bool IsOffline { get; set; }
    }
}
