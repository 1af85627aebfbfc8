/*
 * Popup page bound to a DeliveryPopupPageModel supplied by its caller. Cancel pops the top popup
 * with animation, and Done hands control back through the model's HandleSubmit handler.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.CustomControls.Delivery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPopup : PopupPage
    {
        private DeliveryPopupPageModel model;

        public DeliveryPopup(DeliveryPopupPageModel model)
        {
            InitializeComponent();

            this.model = model;
            BindingContext = this.model;
        }

        private async void OnCancelButton(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private void OnDoneButton(object sender, EventArgs e)
        {
            // HandleSubmit must be set before Done is tapped. It is invoked with a null sender and
            // null args, and this handler does not close the popup.
            model.HandleSubmit.Invoke(null, null);
        }
    }
}
