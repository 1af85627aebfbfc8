/*
 * Quantity-entry popup bound to a ReleasePopupPageModel. It focuses the entry when shown, ignores
 * taps on the background, and closes on Cancel. On Done it calls the model's HandleDone without
 * closing itself. Text edits are filtered so the entry holds only blank text or text that parses
 * as an int.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReleasePopup : PopupPage
    {
        private ReleasePopupPageModel model;

        public ReleasePopup(ReleasePopupPageModel model)
        {
            InitializeComponent();

            this.model = model;
            BindingContext = model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            entryField.Focus();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the backdrop is tapped, so only the
            // buttons dismiss it.
            return false;
        }

        private void OnCancelButton(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
        }

        private void OnDoneButton(object sender, EventArgs e)
        {
            model.HandleDone.Invoke(null, null);
        }

        private void Handle_TextChanged(Entry sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Blank text passes, so the field can be cleared. Any other edit that is not an int
            // reverts: typing "1a" after "1" restores "1", and "99999999999" overflows int, fails
            // TryParse and is rejected too.
            if (!String.IsNullOrWhiteSpace(sender.Text) && !int.TryParse(e.NewTextValue, out _))
                sender.Text = e.OldTextValue;
        }
    }
}
