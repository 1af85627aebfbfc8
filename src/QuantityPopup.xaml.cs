/*
 * Modal popup for entering an item quantity. UpdateTitle fills the heading, the total and any
 * quantity already in the cart; the entry accepts only blank or integer text, and Quantity reads
 * it back. OkButton exposes DoneButton to callers, Cancel pops the popup, and neither the back
 * button nor a background tap closes it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mellavio.Model;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuantityPopup : PopupPage
    {
        public Button OkButton;
        /// <summary>
        /// Handle_TextChanged keeps the text either blank or parseable as an int; blank reads as 0,
        /// as UpdateTitle shows a zero cart quantity.
        /// </summary>
        public int Quantity => string.IsNullOrWhiteSpace(entryField.Text) ? 0 : Convert.ToInt32(entryField.Text);

        public QuantityPopup()
        {
            InitializeComponent();
            // Black at 40% opacity behind the content.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            OkButton = DoneButton;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            entryField.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationEnd()
        {
            Content.FadeTo(1);
        }

        protected override void OnDisappearingAnimationBegin()
        {
            Content.FadeTo(1);
        }

        /// <summary>
        /// Returning true consumes the back press, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        /// <summary>
        /// Returning false keeps the popup open on taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;

        void OnCancelButton(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }

        void Handle_TextChanged(Entry sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Restoring the old text on any non-integer keeps Convert.ToInt32 in Quantity from
            // failing; blank stays allowed. For example typing "1a" after "1" snaps back to "1",
            // and a value too large for int is rejected the same way.
            if (!string.IsNullOrWhiteSpace(sender.Text) && !int.TryParse(e.NewTextValue, out _))
                sender.Text = e.OldTextValue;
        }

        public void UpdateTitle(VasItem item, int totalQty)
        {
            TitleLabel.Text = $"Item # {item.Item}";
            QuantityLabel.Text = $"Total quantity: {totalQty}";

            var cartQty = item.CartQuantity();
            // A zero cart quantity leaves the field blank rather than showing 0.
            if (cartQty != 0)
            {
                entryField.Text = cartQty.ToString();
            }
            else
            {
                entryField.Text = "";
            }
        }
    }
}
