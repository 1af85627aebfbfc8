/*
 * Collects a username, the current password and a new password typed twice, checks them in order
 * and asks AuthenticationController to change the password, going back to the previous page on
 * success. Pressing return in each entry moves focus to the next, and return in the last entry
 * submits.
 */
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
namespace Mellavio
{
    public partial class UpdatePasswordPage : ContentPage
    {
        public UpdatePasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            usernameEntry.Completed += (s, e) => oldPasswordEntry.Focus();
            oldPasswordEntry.Completed += (s, e) => newPasswordEntry.Focus();
            newPasswordEntry.Completed += (s, e) => confirmNewPasswordEntry.Focus();
            confirmNewPasswordEntry.Completed += OnUpdatePassword;
        }

        /// <summary>
        /// Checks run top to bottom and the first failure shows its toast and stops, so a blank
        /// username is reported even when every other field is also blank.
        /// </summary>
        async void OnUpdatePassword(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(usernameEntry.Text))
            {
                Hud.ShowToast("Please specify username");
                return;
            }
            else if (string.IsNullOrWhiteSpace(oldPasswordEntry.Text))
            {
                Hud.ShowToast("Please specify password");
                return;
            }
            else if (string.IsNullOrWhiteSpace(newPasswordEntry.Text))
            {
                Hud.ShowToast("Please specify new password");
                return;
            }
            else if (string.IsNullOrWhiteSpace(confirmNewPasswordEntry.Text))
            {
                Hud.ShowToast("Please confirm new password");
                return;
            }
            else if (string.Compare(newPasswordEntry.Text, confirmNewPasswordEntry.Text) != 0) //if 0 indicates equal string
            {
                Hud.ShowToast("Passwords don't match");
                newPasswordEntry.Text = "";
                confirmNewPasswordEntry.Text = "";
                return;
            }
            else
            {
                try
                {
                    Hud.Show();
                    var pwdChanged = await AuthenticationController.ChangePassword(usernameEntry.Text, oldPasswordEntry.Text, newPasswordEntry.Text);
                    // A false result keeps the page open with the entries as typed, so the user
                    // can correct them and submit again.
                    if (pwdChanged)
                    {
                        Hud.ShowToast("Successfully changed password");
                        await Navigation.PopAsync();   // Go back to login page
                    }
                    else
                    {
                        Hud.ShowToast("Wrong username or password");
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Hud.ShowToast(ex.Message);
                }
            }
        }

        private async void OnBackPressed(object sender, EventArgs e)
        {
            await Navigation.PopAsync();   // Go back to login page
        }
    }
}
