/*
 * Resolves the platform toast service through DependencyService on first access and caches it; a
 * null result is looked up again next time.
 */
using Xamarin.Forms;

namespace Mellavio.Base
{
    public static class ToastManager
    {
        private static IShowToast _instance;

        public static IShowToast Instance 
        { 
            get
            { 
                if(_instance == null) _instance = DependencyService.Get<IShowToast>();
                return _instance;
            }
        }
    }
}
