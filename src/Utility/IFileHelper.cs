/*
 * Contract for mapping a file name to a local file path.
 */
namespace Mellavio.Utility
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
