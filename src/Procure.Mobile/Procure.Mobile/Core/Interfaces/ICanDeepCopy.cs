/*
 * Generic deep-copy contract; DeepCopy returns void and takes a T.
 */
namespace Procure
{
    public interface ICanDeepCopy<T>
    {
        void DeepCopy(T objectToCopy);

    }
}
