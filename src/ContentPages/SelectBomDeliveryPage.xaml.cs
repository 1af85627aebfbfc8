/*
 * Code-behind that creates a SelectBomDeliveryPageController as the page's binding context and
 * forwards the back press and list selection events to it.
 */
using System;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public partial class SelectBomDeliveryPage : ContentPage
    {
        private SelectBomDeliveryPageController controller;
        
        /// <summary>
        /// constructor
        /// </summary>
        public SelectBomDeliveryPage()
        {
            InitializeComponent();
            
            controller = new SelectBomDeliveryPageController();
            BindingContext = controller;
        }

        private void OnBackPressed(object sender, EventArgs e)
        {
            controller.OnBackPressed();
        }

        private void OnSelectDelivery(object sender, SelectedItemChangedEventArgs e)
        {
            // The as cast yields null when the selected item is not a DeliveryViewModel, and that
            // null is passed on unchanged.
            controller.SelectDelivery(e.SelectedItem as Controllers.DeliveryViewModel);
        }
    }
}
