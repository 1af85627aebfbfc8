/*
 * Dashboard of item categories; each button opens the list for one VasType through the controller
 * and passes this page along for navigation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VasPage : ContentPage
    {
        VasPageController controller;
        public VasPage()
        {
            InitializeComponent();

            controller = new VasPageController();
            BindingContext = controller;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Counts are reloaded every time the page shows, so they reflect releases and cart
            // edits made on pages pushed on top.
            controller.OnAppearing();
        }

        /// <summary>
        /// Each handler differs only in the VasType it passes on.
        /// </summary>
        void OnNotDelivered(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.NotDelivered, this);
        }


        void OnAtMellavio(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.AtMellavio, this);
        }

        void OnAllItems(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.AllItems, this);
        }

        void OnReleaseCart(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.ReleaseCart, this);
        }

        void OnHistory(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.History, this);
        }

        void OnDelivered(object sender, EventArgs e)
        {
            controller.NavigateToVasPage(VasType.Delivered, this);
        }
    }
}
