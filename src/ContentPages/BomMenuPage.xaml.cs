/*
 * Menu page for the current account's BOM features: materials, the release cart and history. Its
 * controller is also the binding context and refreshes the title and release-cart flag each time
 * the page appears. Each menu action pushes a new page onto the app's main navigation page.
 */
using System;
using Mellavio.Base;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public partial class BomMenuPage : ContentPage
    {
        private BomMenuPageController controller;
        public BomMenuPage()
        {
            InitializeComponent();
            controller = new BomMenuPageController();
            BindingContext = controller;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            controller.OnAppearing();
        }

        void OnBackPressed(object sender, EventArgs e)
        {
            controller.OnBackPressed();
        }

        void OnMaterial(object sender, EventArgs e)
        {
            controller.ShowBomMaterialPage();
        }

        void OnRelease(object sender, EventArgs e)
        {
            controller.ShowReleasePage();
        }

        void OnHistory(object sender, EventArgs e)
        {
            controller.ShowHistoryPage();
        }
    }


    public class BomMenuPageController : BasePageController
    {
        private bool _IsReleaseCartEnabled;

        public bool IsReleaseCartEnabled
        {
            get
            {
                return _IsReleaseCartEnabled;
            }
            private set
            {
                if (_IsReleaseCartEnabled == value)
                    return;

                _IsReleaseCartEnabled = value;
                OnPropertyChanged();
            }
        }


        public void OnAppearing()
        {
            // Recomputed on every appearance, so a cart filled on the materials page enables the
            // release entry on return; it needs both release permission and at least one cart
            // item.
            IsReleaseCartEnabled = AppContext.Current.AllowBomRelease && AppContext.Current.BomCart.Items.Count > 0;
            PageTitle = AppContext.Current.Account.AccountName;
        }


        public async void ShowBomMaterialPage()
        {
            Hud.Show();

            try
            {
                var items = await Controllers.BomController.GetBomMaterials(AppContext.Current.AccountNumber);
                // A null or empty result becomes an exception so it takes the same
                // report-and-toast path as a failed fetch.
                if (items == null || items.Count == 0)
                    throw new Exception("No items match this criteria");

                var page = new BomMaterialPage(items);
                await App.Instance.MainNavigationPage.PushAsync(page);
            }
            catch (Exception e)
            {
                // Every failure is reported to App Center and its message shown as a toast; the
                // finally block dismisses the hud in both outcomes.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                Hud.ShowToast(e.Message);
            }
            finally
            {
                Hud.Dismiss();
            }
        }


        public async void ShowReleasePage()
        {
            // An empty cart shows a toast and opens no page.
            if (AppContext.Current.BomCart.Items.Count == 0)
            {
                Hud.ShowToast("No items match this criteria");
                return;
            }

            var page = new BomCartPage();
            await App.Instance.MainNavigationPage.PushAsync(page);
        }


        public async void ShowHistoryPage()
        {
            var page = new BomHistoryPage();
            await App.Instance.MainNavigationPage.PushAsync(page);
        }
    }
}
