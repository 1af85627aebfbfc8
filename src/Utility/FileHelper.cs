/*
 * Lazily resolves the platform's IFileHelper from DependencyService on first access and caches it
 * for later calls.
 */
using Xamarin.Forms;

namespace Mellavio.Utility
{
    public static class FileHelper
    {
        static IFileHelper _current;
        public static IFileHelper Current
        {
            get
            {
                // A null result is not cached, so the lookup repeats on every access until an
                // implementation is found.
                if (_current == null)
                {
                    _current = DependencyService.Get<IFileHelper>();
                }
                return _current;
            }
        }
    }
}
