/*
 * Code-behind for the BOM release page: it creates a ReleaseBomPageController, makes it the
 * binding context, and forwards back, change-method and submit taps to it without logic of its
 * own.
 */
using System;
using Mellavio.Base;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public partial class ReleaseBomPage : ContentPage
    {
        private ReleaseBomPageController controller;
        public ReleaseBomPage()
        {
            InitializeComponent();
            controller = new ReleaseBomPageController();
            BindingContext = controller;
        }

        void OnBackPressed(object sender, EventArgs e)
        {
            controller.OnBackPressed();
        }

        void OnChangeMethod(object sender, EventArgs e)
        {
            controller.ShowDeliveryPopup();
        }

        void OnSubmit(object sender, System.EventArgs e)
        {
            controller.Submit();
        }
    }
}
