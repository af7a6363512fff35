/*
 * Unit-of-measure master record that adds nothing to MasterDbModel.
 */
namespace Procure.Models
{
    public class UnitMeasureResult : MasterDbModel
    {
    }
}
