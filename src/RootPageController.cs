/*
 * Gates app start on a version check: when the page appears it fetches a version summary and
 * either reveals the update prompt or hands off to the login page. The fetched summary is kept so
 * OpenStore can send the user to the matching store.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Mellavio.Base;
using Mellavio.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Mellavio 
{
    public class RootPageController : BasePageController
    {
        #region Properties
        private bool isUpdateAppVisible;
        public bool IsUpdateAppVisible
        {
            get => isUpdateAppVisible;
            private set
            {
                if (isUpdateAppVisible == value)
                    return;

                isUpdateAppVisible = value;
                OnPropertyChanged();
            }
        }

        VersionSummary versionSummary;
        private VersionSummary VersionSummary
        {
            get => versionSummary;
            set
            {
                if (Equals(versionSummary, value))
                    return;

                versionSummary = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Actions
        public async void OnAppearing()
        {
            // A failed check does not block here; only a summary that reports the app unusable
            // shows the update prompt.
            if (!await IsAppValid())
            {
                IsUpdateAppVisible = true;
                return;
            }

            App.Instance.ShowLoginPage();
        }

        public async void OpenStore()
        {
            if (VersionSummary != null)
            {
                // iOS opens the iOS store URL; every other platform gets the Android one.
                await Browser.OpenAsync(Device.RuntimePlatform == Device.iOS ? VersionSummary.IosStoreUrl : VersionSummary.AndroidStoreUrl, BrowserLaunchMode.SystemPreferred);
            }
        }
        #endregion

        #region Business logic
        private async Task<bool> IsAppValid()
        {
            try
            {
                VersionSummary = await AuthenticationController.GetVersionSummary();
                return VersionSummary.IsAppUsable();
            }
            catch (Exception e)
            {
                // Any failure, including a null summary dereferenced above, is reported to App
                // Center and treated as valid so the user can still reach login.
                Crashes.TrackError(e);
            }

            return true;
        }
        #endregion
    }
}
