/*
 * Contract for a platform service that shows a short text message.
 */
namespace Mellavio.Base
{
    public interface IShowToast
    {
        void ShowToast(string message);
    }
}
