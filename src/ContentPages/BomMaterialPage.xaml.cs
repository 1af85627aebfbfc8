/*
 * Shows a filterable list of BOM materials and lets the user put a release quantity for one of
 * them into the shared BOM cart. The page only forwards its events to BomMaterialPageController,
 * which is also its binding context. The controller keeps the full material list and rebuilds Data
 * as one MaterialCell per visible material whenever Filter changes. Its popup saves a quantity
 * only after checking it against the material's remaining amount. Leaving the page saves the cart
 * first, then pops navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mellavio.Base;
using Mellavio.Model;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
    public partial class BomMaterialPage : ContentPage
    {
        private BomMaterialPageController controller;
        public BomMaterialPage(List<BomMaterial> materials)
        {
            InitializeComponent();
            controller = new BomMaterialPageController(materials);
            BindingContext = controller;
        }

        // Events
        async void OnBackPressed(object sender, EventArgs e)
        {
            await controller.Back(this);
        }

        void OnClearButton(object sender, EventArgs e)
        {
            controller.Clear();
        }

        async void OnReleaseQty(object sender, EventArgs e)
        {
            // The button's binding context is the row's MaterialCell, so the tapped row is found
            // without an index; a button bound to anything else would throw on the cast.
            var cell = (MaterialCell)((Button)sender).BindingContext;
            await controller.ShowQuantityPopup(cell);
        }
    }


    public class BomMaterialPageController : BasePageController
    {
        private string _Filter;
        private List<MaterialCell> _Data;
        private List<BomMaterial> _Materials;

        public string Filter
        {
            get
            {
                return _Filter;
            }
            set
            {
                // Ordinal compare: a case-only change such as "ab" to "AB" still re-filters, while
                // setting the same text again raises nothing.
                if (string.Equals(_Filter, value, StringComparison.Ordinal))
                    return;

                _Filter = value;
                OnPropertyChanged();
            }
        }

        public List<MaterialCell> Data
        {
            get
            {
                return _Data;
            }
            set
            {
                if (Equals(_Data, value))
                    return;

                _Data = value;
                OnPropertyChanged();
            }
        }

        private List<BomMaterial> Materials
        {
            get
            {
                return _Materials;
            }
            set
            {
                if (Equals(_Materials, value))
                    return;

                _Materials = value;
                OnPropertyChanged();
            }
        }

        public BomMaterialPageController(List<BomMaterial> materials)
        {
            // Changing Materials does not trigger a refresh in WhenPropertyChanged, so UpdateData
            // fills Data here; Filter is still null, so every material is shown.
            Materials = materials;
            UpdateData();
        }

        public async System.Threading.Tasks.Task Back(ContentPage page)
        {
            // The cart is saved before leaving; if SaveCart throws, PopAsync is never reached and
            // the page stays.
            await Controllers.BomController.SaveCart();
            await page.Navigation.PopAsync();
        }


        public void Clear()
        {
            Filter = null;
        }

        public async System.Threading.Tasks.Task ShowQuantityPopup(MaterialCell cell)
        {
            var material = cell.Material;
            var releaseCart = AppContext.Current.BomCart;
            var model = new CustomControls.ReleasePopupPageModel
            {
                Title = "Item: " + material.MellavioItemNumber,
                MaxQuantityText = "Total quantity: " + material.Remaining.ToString()
            };
            // A cart entry matches on both item number and customer PO, so the same item under
            // another PO is not prefilled from it.
            var item = releaseCart.Items.FirstOrDefault(x => x.Material.MellavioItemNumber == material.MellavioItemNumber && x.Material.CustomerPO == material.CustomerPO);
            if (item != null)
            {
                model.Quantity = item.Quantity; // Quantity to show (from release cart only).
            }

            model.HandleDone += async delegate (object sender, EventArgs e)
            {
                var qty = model.Quantity;
                // With Remaining 10, 12 is rejected and 10 accepted; a rejected value returns
                // before PopAsync, so the popup stays open for another try.
                if (qty == 0 || qty > material.Remaining)
                {
                    Hud.ShowToast("Quantity not accepted!");
                    return;
                }

                await Controllers.BomController.SaveBomMaterialToCart(material, model.Quantity);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            };

            var popup = new CustomControls.ReleasePopup(model);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
        }


        private void UpdateData()
        {
            // A null, empty or whitespace-only filter keeps the full list; otherwise only
            // materials whose ContainsString accepts the filter remain.
            var items = string.IsNullOrWhiteSpace(Filter) ? Materials : Materials.FindAll(m => m.ContainsString(Filter));
            var allowRelease = AppContext.Current.AllowBomRelease;
            // A new list each time, so the Data setter's equality check sees a change and bindings
            // are notified.
            Data = items.Select(x => new MaterialCell
            {
                Material = x,
                IsReleaseEnabled = allowRelease
            }).ToList();
        }

        protected override void WhenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.WhenPropertyChanged(sender, e);

            // Only Filter changes refresh, so setting Data inside UpdateData cannot recurse.
            if (e.PropertyName == nameof (Filter))
            {
                UpdateData();
            }
        }
    }
}
