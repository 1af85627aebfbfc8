/*
 * Login screen whose state and login logic live in LoginPageController, set as the binding
 * context. The page itself only pushes the update-password and forgot-password pages and forwards
 * the login action.
 */
using Mellavio.ContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Created once per page and shared by the bindings and OnLogin.
        /// </summary>
        readonly LoginPageController controller;

        public LoginPage()
        {
            InitializeComponent();

            controller = new LoginPageController(this);
            BindingContext = controller;
        }

        private async void OnUpdatePassword(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new UpdatePasswordPage());
        }

        private async void OnForgotPassword(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ForgotPasswordPage());
        }

        private void OnLogin(object sender, System.EventArgs e)
        {
            controller.Login();
        }
    }
}
