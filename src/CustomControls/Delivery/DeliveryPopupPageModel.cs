/*
 * Backs the delivery popup's bindings: the option list, the chosen option and the submit callback.
 * Each setter raises a change notification only when the new value differs from the current one.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;

namespace Mellavio.CustomControls.Delivery
{
    public class DeliveryPopupPageModel : BasePageModel
    {
        DeliveryItem _SelectedItem;
        public DeliveryItem SelectedItem { get => _SelectedItem; set { if (Equals(_SelectedItem, value)) return; _SelectedItem = value; OnPropertyChanged(); } }

        List<DeliveryItem> _PickerData;
        public List<DeliveryItem> PickerData { get => _PickerData; set { if (Equals(_PickerData, value)) return; _PickerData = value; OnPropertyChanged(); } }

        EventHandler _HandleSubmit;
        /// <summary>
        /// Delegates compare equal when they share the same target and method list, so assigning
        /// the same handler again raises nothing.
        /// </summary>
        public EventHandler HandleSubmit { get => _HandleSubmit; set { if (Equals(_HandleSubmit, value)) return; _HandleSubmit = value; OnPropertyChanged(); } }
    }

    public class DeliveryItem
    {
        public string Key { set; get; }
        public string Value { set; get; }
    }
}
