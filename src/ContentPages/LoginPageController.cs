/*
 * Backs a login screen with bindable username, password, version-label and button-enabled
 * properties, each of whose setters raises PropertyChanged only when the value actually changes.
 * The constructor builds the version label from VersionTracking. Login checks both credentials and
 * shows a toast for the first blank one. Otherwise it shows the HUD, disables the button and
 * awaits AuthenticationController.Login. Failures are sent to App Center and shown as a toast, and
 * the finally block re-enables the button on every path.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using Mellavio.Base;
using Mellavio.Controllers;

namespace Mellavio.ContentPages
{
    public class LoginPageController : BasePageController
    {
        string username;
        public string Username
        {
            get => username;
            set
            {
                // The static string.Equals accepts null on either side, so clearing or first
                // setting the field needs no null check and repeated equal values raise no
                // notification.
                if (string.Equals(username, value))
                    return;
                
                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }
        
        string password;
        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value))
                    return;
                
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        string version;
        public string Version
        {
            get => version;
            private set
            {
               if (string.Equals(version, value))
                    return;
                
                version = value;
                OnPropertyChanged(nameof(Version)); 
            }
        }
        
        /// <summary>
        /// Starts true so the button is usable before any login attempt has run.
        /// </summary>
        bool isLoginButtonEnabled = true;
        public bool IsLoginButtonEnabled
        {
            get => isLoginButtonEnabled;
            private set 
            {
                if (isLoginButtonEnabled == value)
                    return;
                
                isLoginButtonEnabled = value;
                OnPropertyChanged(nameof(IsLoginButtonEnabled));
            }
        }
        
        private ContentPage Page { get; }
        
        public LoginPageController(ContentPage page)
        {
            Page = page;
            // With current version 1.2 and build 34 this yields "v. 1.2 (34) ", including the
            // trailing space.
            Version = "v. " + VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ") ";
        }

        public async void Login()
        {
            try
            {
                // These checks return before the HUD is shown, so nothing needs dismissing; the
                // finally block still runs and sets the already-true flag again.
                if (string.IsNullOrWhiteSpace(Username))
                {
                    Hud.ShowToast("Please enter username");
                    return;
                }
                
                if (string.IsNullOrWhiteSpace(Password))
                {
                    Hud.ShowToast("Please enter password");
                    return;
                }
                
                Hud.Show();
                // Stays false for the whole awaited call and is only restored in the finally
                // block.
                IsLoginButtonEnabled = false;

                await AuthenticationController.Login(Username, Password);

                Hud.Dismiss(); 
            }
            catch (System.Exception e)
            {
                // Catching here keeps exceptions from escaping the async void method, where no
                // caller could observe them.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);

                Hud.Dismiss();
                
                Hud.ShowToast(e.Message);
            }
            finally
            {
                IsLoginButtonEnabled = true;
            }
        }
    }
}
