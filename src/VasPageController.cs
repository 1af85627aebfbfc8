/*
 * Fills the dashboard's count labels. OnAppearing awaits each category count in turn, loads the
 * cart, counts history and refreshes items. Only after all of that does it write the labels, so a
 * failure at any step leaves every label at its previous text and shows the error instead.
 */
using Mellavio.Base;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Mellavio
{
    public partial class VasPageController : BasePageController
    {
        string allItems;
        public string AllItems
        {
            get => allItems;
            set => SetProperty(ref allItems, value, nameof(AllItems));
        }

        string deliveredString;
        public string DeliveredString
        {
            get => deliveredString;
            set => SetProperty(ref deliveredString, value, nameof(DeliveredString));
        }

        string atMellavio;
        public string AtMellavio
        {
            get => atMellavio;
            set => SetProperty(ref atMellavio, value, nameof(AtMellavio));
        }

        string notDelivered;
        public string NotDelivered
        {
            get => notDelivered;
            set => SetProperty(ref notDelivered, value, nameof(NotDelivered));
        }

        string releaseCartString;
        public string ReleaseCartString
        {
            get => releaseCartString;
            set => SetProperty(ref releaseCartString, value, nameof(ReleaseCartString));
        }

        string historyString;
        public string HistoryString
        {
            get => historyString;
            set => SetProperty(ref historyString, value, nameof(HistoryString));
        }

        public async void OnAppearing()
        {


            Hud.Show();

            try
            {
                var allItemsCount = await VasController.GetItemCount(VasType.AllItems);
                var atMellavioCount = await VasController.GetItemCount(VasType.AtMellavio);
                var notDeliveredCount = await VasController.GetItemCount(VasType.NotDelivered);
                var deliveredCount = await VasController.GetItemCount(VasType.Delivered);
                
                // The cart is loaded before the history count and before its item count is read
                // for the cart label below.
                await CartController.LoadCart();
                var historyCount = await VasController.GetItemCount(VasType.History);
                await UpdateVasItems();

                // Each label is the count followed by " Items"; for example, 3 becomes "3 Items".
                AllItems = allItemsCount + " Items";
                AtMellavio = atMellavioCount + " Items";
                NotDelivered = notDeliveredCount + " Items";
                DeliveredString = deliveredCount + " Items";

                // The cart count comes from the loaded cart's items and reads 0 when either the
                // cart or its item list is null.
                ReleaseCartString = $"{AppContext.Current.Cart?.Items?.Count ?? 0} Items";
                HistoryString = historyCount + " Items";

                // The progress indicator is dismissed on both the success and failure paths.
                Hud.Dismiss();


            }
            catch (System.Exception ex)
            {

                Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }
        }
    }
}
