/*
 * Two settable double step sizes: a whole step and a decimal step.
 */
namespace Procure
{
    public interface IConfigureIncreamenter
    {
        double IncreaseBy { get; set; }
        double DecimalIncreaseBy { get; set; }
    }
}
