/*
 * View model for the release popup. Each property is stored through BasePageModel's SetProperty,
 * so bindings can follow changes to the maximum-quantity text, item number, entered quantity and
 * Done callback.
 */
using System;

namespace Mellavio.CustomControls
{
    public class ReleasePopupPageModel : BasePageModel
    {
        private string _maxQuantityText;

        public string MaxQuantityText
        {
            get => _maxQuantityText;
            set => SetProperty(ref _maxQuantityText, value);
        }

        private string _itemNumber;

        public string ItemNumber
        {
            get => _itemNumber;
            set => SetProperty(ref _itemNumber, value);
        }

        private int _quantity;

        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        /// <summary>
        /// The popup invokes this on Done without a null check, so it must be set before the popup
        /// is shown.
        /// </summary>
        private EventHandler _handleDone;

        public EventHandler HandleDone
        {
            get => _handleDone;
            set => SetProperty(ref _handleDone, value);
        }
    }
}
