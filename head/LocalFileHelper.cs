// The head's IFileHelper: files are kept under the user's local application data, as a phone keeps
// them in the app's own folder.
using System;
using System.IO;
using Mellavio.Utility;

namespace Mellavio.Head
{
    public class LocalFileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mellavio");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, filename);
        }
    }
}
