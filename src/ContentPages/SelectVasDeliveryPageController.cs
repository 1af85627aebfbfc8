/*
 * Controller for choosing a delivery method. Items refers to the list held in
 * DeliveryController.Items. Choosing an item stores its key on the current cart, then pushes the
 * release details page.
 */
using Mellavio.Base;
using Mellavio.Controllers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public class SelectVasDeliveryPageController : BasePageController
    {
        public List<DeliveryViewModel> Items { get; } = DeliveryController.Items;

        public async void SelectDelivery(DeliveryViewModel method)
        {
            AppContext.Current.Cart.DeliveryMethod = method.Key;
            await App.Instance.MainNavigationPage.PushAsync(new ReleaseDetailsPage());
        }
    }
}
