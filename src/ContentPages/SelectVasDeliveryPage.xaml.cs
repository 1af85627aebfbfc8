/*
 * Code-behind for the delivery selection page, with a new controller as its binding context. The
 * back button and list selection events go to that controller. The selected item is cast to
 * DeliveryViewModel before it is handed over.
 */
using Mellavio.Base;
using Mellavio.Controllers;
using System;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public partial class SelectVasDeliveryPage : ContentPage
    {
        private SelectVasDeliveryPageController controller;

        public SelectVasDeliveryPage()
        {
            InitializeComponent();

            controller = new SelectVasDeliveryPageController();
            BindingContext = controller;
        }

        private void OnBackPressed(object sender, EventArgs e)
        {
            controller.OnBackPressed();
        }

        private void OnSelectDelivery(object sender, SelectedItemChangedEventArgs e)
        {
            controller.SelectDelivery(e.SelectedItem as DeliveryViewModel);
        }
    }
}
