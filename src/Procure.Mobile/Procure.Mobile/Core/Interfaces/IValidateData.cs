/*
 * Validation hook that reports its outcome as a string, not a bool.
 */
namespace Procure
{
    public interface IValidateData
    {
        string Validate();
    }
}
