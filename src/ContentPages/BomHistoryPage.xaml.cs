/*
 * Lists past BOM releases for the current account and opens a row's invoice link. When the page
 * appears, the controller fetches the history through BomController, which can serve a cached copy
 * for up to ten minutes. It then publishes the result as Data for the page's bindings.
 */
using System;
using System.Collections.Generic;
using Mellavio.Base;
using Mellavio.Controllers;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using Mellavio.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.ContentPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BomHistoryPage : ContentPage
    {
        BomHistoryPageController controller;

        public BomHistoryPage()
        {
            InitializeComponent();
            controller = new BomHistoryPageController();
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

        void OnShowInvoice(object sender, EventArgs e)
        {
            var item = (sender as Button).BindingContext as BomHistoryEntry;
            // Only a non-blank InvoiceURL is handed to the device to open; a blank or missing one
            // shows a toast instead.
            if (!string.IsNullOrWhiteSpace(item.InvoiceURL))
            {
                Device.OpenUri(new Uri(item.InvoiceURL));
            }
            else
            {
                Hud.ShowToast("No data to show");
            }
        }
    }

    public class BomHistoryPageController : BasePageController
    {
        List<BomHistoryEntry> _Data;
        public List<BomHistoryEntry> Data
        {
            get => _Data;
            private set { if (Equals(_Data, value)) return; _Data = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// This is async void so the page can call it without awaiting; every exception is caught
        /// inside, so none escapes the void method.
        /// </summary>
        public async void OnAppearing()
        {
            Hud.Show();
            try
            {
                Data = await BomController.GetBomHistoryEntries(AppContext.Current.AccountNumber);

                Hud.Dismiss();
            } catch (Exception e)
            {
                Crashes.TrackError(e);
                // Dismisses the HUD before the toast on failure, matching the success path.
                Hud.Dismiss();
                Hud.ShowToast("Error Loading Data");
            }
        }
    }
}
