using System.Collections.Generic;
using Xamarin.Forms;
using Mellavio.Base;
using Mellavio.Controllers;

namespace Mellavio.ContentPages
{
    /// <summary>
    /// Select Bill of Materials(BOM) Delivery Page Controller
    /// </summary>
    public class SelectBomDeliveryPageController : BasePageController
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectBomDeliveryPageController()
        {
            
        }
        
        /// <summary>
        /// Delivery Methods
        /// </summary>
        public List<DeliveryViewModel> Items { get; } = DeliveryController.Items;
        
        /// <summary>
        /// Select Delivery Method
        /// </summary>
        public async void SelectDelivery(DeliveryViewModel method)
        {
            // Stored in the cart before ReleaseBomPage is created, so the new page sees the chosen
            // method.
            AppContext.Current.BomCart.DeliveryMethod = method.Key;
            
            // Because this method is async void, the caller cannot await this push or catch its
            // exceptions.
            await App.Instance.MainNavigationPage.PushAsync(new ReleaseBomPage());
        }
    }
}
