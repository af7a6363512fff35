/*
 * Facility master record extending MasterDbModel with an IsActive flag.
 */
namespace Procure.Models
{
    public class FacilityResult : MasterDbModel
    {
        public bool IsActive { get; set; }
    }
}
