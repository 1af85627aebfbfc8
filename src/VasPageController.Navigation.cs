/*
 * Exposes the current account name as Title and enables the release button only while the cart
 * holds items. UpdateVasItems disables the button, merges server release items into the cart, then
 * recomputes the flag; NavigateToVasPage loads items of one type and opens JobsitePage only when
 * some exist.
 */
using Mellavio.Base;
using Mellavio.Controllers;
using Mellavio.ContentPages;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mellavio
{

    public partial class VasPageController : BasePageController
    {
        #region Properties

        string title;
        public string Title
        {
            get => title;
			private set => SetProperty(ref title, value);
        }

        bool isReleaseButtonEnabled = true;
        public bool IsReleaseButtonEnabled
        {
            get => isReleaseButtonEnabled;
			private set => SetProperty(ref isReleaseButtonEnabled, value);
        }

        #endregion

        #region Constructor

        public VasPageController()
        {
            // Reads the current account and cart, so both must be set before this controller is
            // created.
            Title = AppContext.Current.Account.AccountName;
            UpdateReleaseButton();
        }

        #endregion

        #region Methods 

        void UpdateReleaseButton()
        {
            IsReleaseButtonEnabled = AppContext.Current.Cart.Items.Count > 0;
        }

        async Task UpdateVasItems()
        {
            Hud.Show();
            // The button stays disabled while the merge runs and is re-evaluated after success or
            // failure.
            IsReleaseButtonEnabled = false;

            try
            {
                await CartController.UpdateCartFromServerItems();
                Hud.Dismiss();
            }
            catch (Exception ex)
            {
				Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }

            UpdateReleaseButton();
        }

        public async void NavigateToVasPage(VasType pageType, ContentPage page)
        {
            Hud.Show();
            try
            {
                var vasItems = await VasController.GetVasItemList(pageType);
                Hud.Dismiss();
                // The fetched list only decides whether to navigate; JobsitePage receives just the
                // type. An async void method's exceptions cannot be awaited by its caller, so they
                // are caught here.
                if (vasItems != null && vasItems.Count > 0)
                {
                    await page.Navigation.PushAsync(new JobsitePage(pageType));
                }
                else
                {
                    Hud.ShowToast("No items match this criteria");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }
        }

        #endregion
    }
}
