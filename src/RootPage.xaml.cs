/*
 * Hosts a RootPageController as its binding context and forwards the appearing event and the
 * open-store button to it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : ContentPage
    {
        private RootPageController controller;

        public RootPage()
        {
            InitializeComponent();

            controller = new RootPageController();
            BindingContext = controller;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after the base call on each appearance, so the version check repeats whenever
            // the page comes back.
            controller.OnAppearing();
        }

        #region Actions
        public void OnOpenStore(object sender, EventArgs e)
        {
            controller.OpenStore();
        }
        #endregion
    }
}
