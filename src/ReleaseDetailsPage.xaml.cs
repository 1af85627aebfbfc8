/*
 * Release details screen bound to ReleaseDetailsPageController. Submit and disappear events go to
 * the controller, back pops the page, and change address pushes the address page on top.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleaseDetailsPage : ContentPage
    {

        ReleaseDetailsPageController controller;
        public ReleaseDetailsPage()
        {
            InitializeComponent();
            controller = new ReleaseDetailsPageController();
            BindingContext = controller;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Lets the controller save the edited fields whenever this page is left.
            controller.OnDisappearing();
        }

        void OnBackPressed(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void OnChangeAddress(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AddressPage());
        }

        void OnSubmitButton(object sender, EventArgs e)
        {
            controller.Submit(this);
        }
    }
}
