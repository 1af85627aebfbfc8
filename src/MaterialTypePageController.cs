/*
 * Backs the main menu page. OnAppearing fills the title and feature flags from AppContext, then
 * starts the late-count download and the version check without waiting for either. Their results
 * land in properties woven with change notification, so the button colours, labels and visibility
 * update when each task ends. OpenStatusPage clears AreButtonsEnabled while it downloads and
 * navigates, which also turns off BOM and VAS through their getters.
 */
using Mellavio.Base;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using PropertyChanged;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Mellavio
{
    [AddINotifyPropertyChangedInterface]
    public class MaterialTypePageController : BasePageController
    {
        public bool IsUpdateAppVisible { get; private set; }
        public bool IsBomVisible { get; private set; } = true;
        bool _isBomEnabled;
        public bool IsBomEnabled
        {
            // Reports false while AreButtonsEnabled is false, whatever value was stored;
            // IsVasEnabled works the same way.
            get => _isBomEnabled && AreButtonsEnabled;
            set
            {
                _isBomEnabled = value;
            }
        }
        bool _isVasEnabled;
        public bool IsVasEnabled
        {
            get => _isVasEnabled && AreButtonsEnabled;
            set
            {
                _isVasEnabled = value;
            }
        }
        public bool AreButtonsEnabled { get; private set; } = true;

        public bool IsBackVisible { get; private set; }

        public Color GearBackgroundColor { get; private set; } = Constants.Colors.Primary;
        public string GearText { get; private set; } = "Gear";

        public Color LightingBackgroundColor { get; private set; } = Constants.Colors.Primary;
        public string LightingText { get; private set; } = "Lighting";

        public Color MiscBackgroundColor { get; private set; } = Constants.Colors.Primary;
        public string MiscText { get; private set; } = "Misc";

        public Color AllBackgroundColor { get; private set; } = Constants.Colors.Primary;
        public string AllText { get; private set; } = "All";

        /// <summary>
        /// Null until a version check succeeds; a later failed check keeps the previous summary.
        /// </summary>
        VersionSummary VersionSummary { get; set; }

        private readonly ContentPage page;

        public MaterialTypePageController(ContentPage page)
        {
            this.page = page;
        }

        public void OnAppearing()
        {
            // Assumes an account is already loaded; the title is the account name.
            UserAccount user = AppContext.Current.Account;
            PageTitle = user.AccountName;

            IsBomEnabled = AppContext.Current.AllowBom;
            IsVasEnabled = AppContext.Current.AllowVas;

            // Both are async void, so they start here and OnAppearing carries on before either
            // finishes.
            CheckDelayedCounts();
            VersionCheck();

            // The back button shows only when this page is not the bottom of its navigation stack.
            Page rootPage = page.Navigation.NavigationStack[0];
            IsBackVisible = rootPage != page;
        }

        private async void VersionCheck()
        {
            try
            {
                VersionSummary = await AuthenticationController.GetVersionSummary();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                if (VersionSummary != null)
                {
                    // An unusable version replaces the whole app with the root page; otherwise the
                    // update button shows when a newer version exists.
                    if (!VersionSummary.IsAppUsable())
                    {
                        App.Instance.ShowRootPage();
                    }
                    else
                    {
                        IsUpdateAppVisible = !VersionSummary.IsNewestVersion();
                    }
                }
            }
        }

        public async void OnUpdateApp()
        {
            // Relies on VersionSummary being set; IsUpdateAppVisible can only become true after
            // that.
            var uri = Device.RuntimePlatform == Device.iOS ? VersionSummary.IosStoreUrl : VersionSummary.AndroidStoreUrl;
            await Browser.OpenAsync(uri);
        }

        public async void ShowBomMenuPage()
        {
            // The cart is loaded before the BOM menu is pushed, and the push goes through App's
            // main navigation page rather than this page's.
            await Controllers.BomController.LoadCart();

            var page = new ContentPages.BomMenuPage();

            await App.Instance.MainNavigationPage.PushAsync(page);
        }

        private async void CheckDelayedCounts()
        {
            try
            {
                var materials = await UserAccountController.DownloadMaterials();

                UpdateButton(materials, MaterialType.Gear, color => GearBackgroundColor = color, text => GearText = text);
                UpdateButton(materials, MaterialType.Lighting, color => LightingBackgroundColor = color, text => LightingText = text);
                UpdateButton(materials, MaterialType.Misc, color => MiscBackgroundColor = color, text => MiscText = text);
                UpdateButton(materials, MaterialType.All, color => AllBackgroundColor = color, text => AllText = text);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Hud.ShowToast(ex.Message);
            }
            finally
            {
                // Dismissed whether the download succeeded or failed.
                Hud.Dismiss();
            }
        }

        private static void UpdateButton(List<Material> materials, MaterialType type, Action<Color> color, Action<string> text)
        {
            // A null list or a type with no entry counts as zero late items.
            var material = materials?.Find(x => x.Type == type);

            var lateCount = material?.Count ?? 0;

            var lateCountColor = lateCount == 0 ? Constants.Colors.Primary : Constants.Colors.Error;
            // For example, Gear with Count 3 gives the error colour and "Gear (3 late)"; zero
            // keeps the primary colour and the plain enum name.
            var textAddition = lateCount == 0 ? "" : $" ({lateCount} late)";

            color(lateCountColor);
            text(Enum.GetName(typeof(MaterialType), type) + textAddition);
        }

        public async System.Threading.Tasks.Task OpenStatusPage(MaterialType type)
        {
            // Buttons stay disabled during the download and push, which blocks a second tap from
            // opening another page.
            AreButtonsEnabled = false;

            var materials = await UserAccountController.DownloadMaterials();
            var material = materials?.Find(x => x.Type == type);
            // No matching material means no navigation; the buttons are still re-enabled.
            if (material != null)
            {
                await page.Navigation.PushAsync(new StatusPage(material));
            }

            AreButtonsEnabled = true;
        }
    }
}
