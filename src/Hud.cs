/*
 * Static front for a platform IHud implementation, fetched from DependencyService on first use and
 * reused afterwards.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mellavio
{
    public static class Hud
    {
        static IHud _hud;
        static IHud Current
        {
            get
            {
                if (_hud == null)
                    _hud = DependencyService.Get<IHud>();

                return _hud;
            }
        }

        public static void Show()
        {
            Current.Show();
        }

        public static void Dismiss()
        {
            Current.Dismiss();
        }

        /// <summary>
        /// async void, so callers cannot await it; it dismisses the current HUD, waits 200 ms, then
        /// shows the toast.
        /// </summary>
        public static async void ShowToast(string message)
        {
            Current.Dismiss();
            await Task.Delay(200);
            Current.ShowToast(message);
        }
    }
}
