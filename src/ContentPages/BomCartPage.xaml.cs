/*
 * Shows the BOM cart for editing and hands off to address selection. The page makes a
 * BomCartPageController its binding context and passes appearing, back, next, remove and quantity
 * events to it or to BomController. The controller's Data list is a filtered snapshot of
 * AppContext.Current.BomCart. It is rebuilt on appearing, on Filter changes and after a removal.
 * Quantity edits write straight to the cart and its saved copy without rebuilding Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mellavio.Base;
using Mellavio.Controllers;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using Mellavio.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.ContentPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BomCartPage : ContentPage
    {
        BomCartPageController controller;

        public BomCartPage()
        {
            InitializeComponent();
            controller = new BomCartPageController();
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

        async void OnNext(object sender, EventArgs e)
        {
            await controller.NextPage();
        }

        async void OnRemoveItem(object sender, EventArgs e)
        {
            // The Button's binding context is the row's BomCartCell, and its Material identifies
            // the cart line to remove.
            var cell = (sender as Button).BindingContext as BomCartCell;
            await controller.OnDeleteItem(cell);
        }

        async void OnQuantityChanged(object sender, TextChangedEventArgs e)
        {
            var newValue = e.NewTextValue;

            // An empty box is skipped, so the user can clear the field while typing a new number
            // and the cart keeps its last quantity.
            if (string.IsNullOrWhiteSpace(newValue)) return;

            var isSuccess = int.TryParse(newValue, out int q);

            var entry = (Entry)sender;

            if (!isSuccess) //Revert back to old
            {
                // Putting the old text back raises TextChanged again, this time with the reverted
                // value.
                entry.Text = e.OldTextValue;
                return;
            }

            var cell = (BomCartCell)entry.BindingContext;

            // Replaces the quantity on the matching cart line, or adds a line, and persists the
            // cart; the cell's own Quantity isn't updated.
            await BomController.SaveBomMaterialToCart(cell.Material, q);
        }
    }

    public class BomCartPageController : BasePageController
    {
        string _Filter;
        public string Filter
        {
            get => _Filter;
            set
            {
                if (string.Equals(_Filter, value)) return;
                _Filter = value;
                OnPropertyChanged();
            }
        }

        List<BomCartCell> _Data;
        public List<BomCartCell> Data
        {
            get => _Data;
            private set
            {
                // List equality is by reference and LoadData always builds a new list, so every
                // non-null reload notifies the view.
                if (Equals(_Data, value)) return;
                _Data = value;
                OnPropertyChanged();
            }
        }

        public void OnAppearing()
        {
            LoadData();
        }

        void LoadData()
        {
            // A blank Filter keeps every line; otherwise only lines whose material matches Filter
            // through ContainsString are kept. Each cell copies the line's Material and Quantity.
            // If the cart or its Items is null, Data becomes null.
            Data = AppContext.Current.BomCart?.Items?.Where(x => string.IsNullOrWhiteSpace(Filter) || x.Material.ContainsString(Filter)).Select(x => new BomCartCell() { Material = x.Material, Quantity = x.Quantity }).ToList();
        }

        protected override void WhenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.WhenPropertyChanged(sender, e);

            if (e.PropertyName == nameof(Filter))
            {
                // Rebuilds the list whenever a Filter change is reported, so typing in the filter
                // narrows the visible lines.
                LoadData();
            }
        }

        public async Task OnDeleteItem(BomCartCell cell)
        {
            try
            {
                // Throws when no cart is loaded or no line matches; the reload below runs only
                // after a successful removal.
                await BomController.RemoveCartItem(cell.Material);
                LoadData();
            } catch (Exception e)
            {
                Crashes.TrackError(e);
                Hud.ShowToast(e.Message);
            }
        }

        public async Task NextPage()
        {
            // A missing cart or missing Items counts as zero, so the user stays on this page and
            // sees a toast.
            if((AppContext.Current.BomCart?.Items?.Count ?? 0) == 0)
            {
                Hud.ShowToast("No items for release");
                return;
            }

            await App.Instance.MainNavigationPage.PushAsync(new SelectBomAddressPage());
        }
    }

    public class BomCartCell
    {
        public BomMaterial Material { set; get; }
        public int Quantity { set; get; }
    }
}
