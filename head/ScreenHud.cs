// The head's IHud: in place of a phone's progress HUD and toast, it marks the screen busy and shows
// toasts as notices.
using Stubs.Platform;

namespace Mellavio.Head
{
    public class ScreenHud : IHud
    {
        public void Show() => Screen.Current.Busy = true;

        public void Dismiss() => Screen.Current.Busy = false;

        public void ShowToast(string message) => Screen.Current.Notice("toast: " + message);
    }
}
