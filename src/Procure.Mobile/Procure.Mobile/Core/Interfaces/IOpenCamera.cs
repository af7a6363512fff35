/*
 * Open returns an untyped object that callers must cast before use.
 */
namespace Procure
{
    public interface IOpenCamera
    {
        object Open();
    }
}
