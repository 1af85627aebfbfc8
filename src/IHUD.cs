/*
 * Contract for showing and dismissing a progress indicator and showing toasts.
 */
namespace Mellavio
{
    public interface IHud
    {
        void Show();
        void Dismiss();
        void ShowToast(string message);
    }
}
