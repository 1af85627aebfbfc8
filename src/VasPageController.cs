using Mellavio.Base;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Mellavio
{
    /// <summary>
    /// Backs the landing page, which shows an item count per category and navigates into each list.
    /// </summary>
    public partial class VasPageController : BasePageController
    {
        string allItems;
        public string AllItems
        {
            get => allItems;
            set => SetProperty(ref allItems, value, nameof(AllItems));
        }

        string postcountString;
        public string DeliveredString
        {
            get => postcountString;
            set => SetProperty(ref postcountString, value, nameof(DeliveredString));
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

        /// <summary>
        /// The counts are fetched one after another. The cart is loaded before its count is read
        /// from AppContext, and a missing cart or list counts as 0. If any fetch throws, every
        /// label keeps its previous text.
        /// </summary>
        public async void OnAppearing()
        {


            Hud.Show();

            try
            {
                var allValuePage = await VasController.GetValuePage(VasType.AllItems);
                var atMellavioValuePage = await VasController.GetValuePage(VasType.AtMellavio);
                var notDeliveredValuePage = await VasController.GetValuePage(VasType.NotDelivered);
                var deliveredValuePage = await VasController.GetValuePage(VasType.Delivered);
                
                await CartController.LoadCart();
                var historyValuePage = await VasController.GetValuePage(VasType.History);
                await UpdateVasItems();

                AllItems = allValuePage + " Items";
                AtMellavio = atMellavioValuePage + " Items";
                NotDelivered = notDeliveredValuePage + " Items";
                DeliveredString = deliveredValuePage + " Items";

                ReleaseCartString = $"{AppContext.Current.Cart?.Items?.Count ?? 0} Items";
                HistoryString = historyValuePage + " Items";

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
