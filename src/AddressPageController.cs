/*
 * Loads the address choices for the cart and saves the chosen one, either a listed option or a
 * typed custom address, then moves on to the delivery page. The constructor starts GetData, which
 * fetches the list, sets the warning state through ValidateAddressList and then publishes Items. A
 * choice is submitted in one of two ways, both ending in ItemSelected: the page's button calls
 * SubmitAddress, or SelectedItem is set to a non-null value. Each bindable property raises its
 * change only when the value actually differs.
 */
using Microsoft.AppCenter.Crashes;
using Mellavio.Base;
using Mellavio.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Mellavio
{
    public class AddressPageController : BasePageController
    {
        #region Public Properties
        public List<DeliverOption> Items
        {
            get => items;
            private set
            {
                // Equals on two lists compares references, so assigning a new list with the same
                // contents still raises the change.
                if (Equals(items, value)) return;
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public DeliverOption SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public string WarningText
        {
            get => warningText;
            private set
            {
                if (string.Equals(warningText, value)) return;
                warningText = value;
                OnPropertyChanged(nameof(WarningText));
            }
        }

        public bool WarningIsVisible
        {
            get => warningIsVisible;
            private set
            {
                if (warningIsVisible == value) return;
                warningIsVisible = value;
                OnPropertyChanged(nameof(WarningIsVisible));
            }
        }

        public bool IsCustomAddress
        {
            get => isCustomAddress;
            set
            {
                if (isCustomAddress == value) return;
                isCustomAddress = value;
                // IsListVisible has no field of its own, so it must be announced here or bindings
                // to it would keep the old value.
                OnPropertyChanged(nameof(IsListVisible));
                OnPropertyChanged(nameof(IsCustomAddress));
            }
        }

        public bool IsListVisible => !IsCustomAddress;

        public string AddressName
        {
            get => addressName;
            set
            {
                if (string.Equals(addressName, value)) return;
                addressName = value;
                OnPropertyChanged(nameof(AddressName));
            }
        }

        public string AddressLine1
        {
            get => addressLine1;
            set
            {
                if (string.Equals(addressLine1, value)) return;
                addressLine1 = value;
                OnPropertyChanged(nameof(AddressLine1));
            }
        }

        public string AddressLine2
        {
            get => addressLine2;
            set
            {
                if (string.Equals(addressLine2, value)) return;
                addressLine2 = value;
                OnPropertyChanged(nameof(AddressLine2));
            }
        }

        public string AddressCity
        {
            get => addressCity;
            set
            {
                if (string.Equals(addressCity, value)) return;
                addressCity = value;
                OnPropertyChanged(nameof(AddressCity));
            }
        }

        public string AddressState
        {
            get => addressState;
            set
            {
                if (string.Equals(addressState, value)) return;
                addressState = value;
                OnPropertyChanged(nameof(AddressState));
            }
        }

        public string AddressZip
        {
            get => addressZip;
            set
            {
                if (string.Equals(addressZip, value)) return;
                addressZip = value;
                OnPropertyChanged(nameof(AddressZip));
            }
        }
        #endregion

        #region Private Variables
        List<DeliverOption> items;
        DeliverOption selectedItem;
        string warningText;
        bool warningIsVisible;
        bool isCustomAddress;
        string addressName;
        string addressLine1;
        string addressLine2;
        string addressCity;
        string addressState;
        string addressZip;
        ContentPage page;
        #endregion

        #region Constructors
        public AddressPageController(ContentPage page)
        {
            this.page = page;
            // GetData is async void, so the constructor returns before the list arrives. Items
            // changes later and bindings update then.
            GetData();
        }
        #endregion

        #region Public Methods
        public void SubmitAddress()
        {
            ItemSelected();
        }
        #endregion

        #region Overrides
        protected override void WhenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.WhenPropertyChanged(sender, e);
            // ItemSelected sets SelectedItem back to null, which comes through here again. The
            // null check stops that from submitting a second time.
            if (e.PropertyName == nameof(SelectedItem) && SelectedItem != null)
            {
                ItemSelected();
            }
        }
        #endregion

        #region Private Methods
        async void ItemSelected()
        {
            Hud.Dismiss();
            Hud.Show();

            // The choice is kept in a local before SelectedItem is cleared, so the save still has
            // it while the list selection is reset. Clearing also lets the same row be picked
            // again, since the setter ignores an equal value.
            var address = SelectedItem;
            SelectedItem = null;
            try
            {
                // In custom mode the typed fields are sent and the captured list item is ignored.
                if (IsCustomAddress)
                {
                    await CartController.SaveAddressToCart(AddressName,
                                                           AddressLine1,
                                                           AddressLine2,
                                                           AddressState,
                                                           AddressCity,
                                                           AddressZip);
                }
                else
                {
                    await CartController.SaveAddressToCart(address);
                }
                // The HUD is dismissed before the next page is pushed. If the save throws, the
                // catch dismisses it instead, records the error and shows its message, and this
                // page stays.
                Hud.Dismiss();
                await page.Navigation.PushAsync(new ContentPages.SelectVasDeliveryPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }
        }

        async void GetData()
        {
            Hud.Dismiss();
            Hud.Show();
            try
            {
                var list = await CartController.GetAddressList();
                // Validation runs before Items is set, so the warning state is in place when the
                // list appears. A list holding only an error entry is still assigned.
                ValidateAddressList(list);
                Items = list;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Hud.ShowToast(ex.Message);
            }
            finally
            {
                Hud.Dismiss();
            }
        }

        /// <summary>
        /// Example: an empty list shows "No Data Found!"; a one-item list whose ErrorMessage is
        /// non-blank shows that message; two or more entries hide the warning. The else branch only
        /// hides it, leaving the last text in WarningText.
        /// </summary>
        void ValidateAddressList(List<DeliverOption> list)
        {
            if (list.Count == 0)
            {
                WarningIsVisible = true;
                WarningText = "No Data Found!";
            }
            else if (list.Count == 1 && !string.IsNullOrWhiteSpace(list[0].ErrorMessage))
            {
                WarningIsVisible = true;
                WarningText = list[0].ErrorMessage;
            }
            else
            {
                WarningIsVisible = false;
            }
        }
        #endregion
    }
}
