/*
 * Offers status buttons for one material; each maps to a Status value and passes it, with this
 * page, to a StatusPageController built from that material, which is also the binding context.
 * Back and logout are handled directly by the page.
 */
using System;
using Mellavio.ContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusPage : ContentPage
    {
        private StatusPageController controller;

        public StatusPage(Material material)
        {
            InitializeComponent();

            controller = new StatusPageController(material);
            BindingContext = controller;
        }

        #region Actions
        private void OnLateButton(object sender, EventArgs e)
        {
            // Late, Schedule, Shipped, Credits and All each route through the same controller
            // call, differing only in the Status passed.
            controller.OrderDetails(this, Status.Late);
        }

        private void OnScheduleButton(object sender, EventArgs e)
        {
            controller.OrderDetails(this, Status.Schedule);
        }

        private void OnShippedButton(object sender, EventArgs e)
        {
            controller.OrderDetails(this, Status.Shipped);
        }

        private void OnCreditsButton(object sender, EventArgs e)
        {
            controller.OrderDetails(this, Status.Credits);
        }

        private void OnAllButton(object sender, EventArgs e)
        {
            controller.OrderDetails(this, Status.All);
        }

        private async void OnBackPressed(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void OnLogout(object sender, EventArgs e)
        {
            App.Instance.RequestLogout(this);
        }
        #endregion
    }
}
