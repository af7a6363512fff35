/*
 * Platform hook that opens the file at a given path with a name.
 */
namespace Procure
{
    public interface IOpenFile
    {
        void Open(string filePath, string name);
    }
}
