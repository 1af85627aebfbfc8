/*
 * Lets a user request a password reset. Pressing return in the username entry runs the same
 * handler, which checks the field and calls AuthenticationController.ResetPassword. The page is
 * popped on success.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            usernameEntry.Completed += OnResetPassword;
        }

        private async void OnResetPassword(object sender, System.EventArgs e)
        {
            // Blank or whitespace input stops here with a toast and no server call.
            if (string.IsNullOrWhiteSpace(usernameEntry.Text))
            {
                Hud.ShowToast("Please specify username");
                return;
            }

            try
            {
                Hud.Show();
                var success = await AuthenticationController.ResetPassword(usernameEntry.Text);

                if (success)
                {
                    Hud.ShowToast("Successfully reset password.");
                    await Navigation.PopAsync();
                }
                else
                {
                    // A false result from the server is reported as an unknown username, and the
                    // page stays open.
                    Hud.ShowToast("Wrong username");
                }
            }
            catch (System.Exception ex)
            {
                // Failures are reported to App Center and shown to the user as the exception
                // message.
                Crashes.TrackError(ex);
                Hud.ShowToast(ex.Message);
            }
        }

        private async void OnBackPressed(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
