/*
 * Main menu after login. The page forwards its events to MaterialTypePageController, its binding
 * context, and passes a MaterialType for each of the four category buttons. VAS, logout and back
 * are handled directly or through App.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialTypePage : ContentPage
    {
        MaterialTypePageController controller;

        public MaterialTypePage()
        {
            InitializeComponent();

            controller = new MaterialTypePageController(this);
            BindingContext = controller;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including a return from a pushed page, so late counts,
            // version state and the back button refresh each time.
            controller.OnAppearing();
        }

        public void OnUpdateApp(object sender, System.EventArgs e)
        {
            controller.OnUpdateApp();
        }

        private async void OnGearButton(object sender, System.EventArgs e)
        {
            await controller.OpenStatusPage(MaterialType.Gear);
        }

        private async void OnLightingButton(object sender, System.EventArgs e)
        {
            await controller.OpenStatusPage(MaterialType.Lighting);
        }

        private async void OnMiscButton(object sender, System.EventArgs e)
        {
            await controller.OpenStatusPage(MaterialType.Misc);
        }

        private async void OnAllButton(object sender, System.EventArgs e)
        {
            await controller.OpenStatusPage(MaterialType.All);
        }

        private async void OnVasButton(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new VasPage());
        }

        private void OnBomButton(object sender, System.EventArgs e)
        {
            controller.ShowBomMenuPage();
        }

        private void OnLogout(object sender, System.EventArgs e)
        {
            // App asks for confirmation before resetting the session and returning to the root
            // page.
            App.Instance.RequestLogout(this);
        }

        private void OnBack(object sender, System.EventArgs e)
        {
            // The pop is not awaited; the handler returns at once.
            Navigation.PopAsync();
        }
    }
}
