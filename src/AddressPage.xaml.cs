/*
 * Shows a list page whose bindings resolve against an AddressPageController, and builds in code
 * the row template for that list. The back button pops the page and the submit button hands off to
 * the controller.
 */
using System.Collections.Generic;
using Xamarin.Forms;
namespace Mellavio
{
    public partial class AddressPage : ContentPage
    {
        AddressPageController controller;

        public AddressPage()
        {
            InitializeComponent();
            // The template is set before the controller is created, so rows are ready whenever the
            // controller's asynchronous load delivers items.
            addressList.ItemTemplate = CreateAddressItemTemplate();
            controller = new AddressPageController(this);
            BindingContext = controller;
        }

        private async void OnBackPressed(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void OnSubmitAddress(object sender, System.EventArgs e)
        {
            controller.SubmitAddress();
        }

        internal static DataTemplate CreateAddressItemTemplate()
        {
            // The factory runs once per row, so each cell gets its own label, separator and
            // stacks. The label reads the item's Address and the outer stack takes the item's
            // BackgroundColor.
            return new DataTemplate(() =>
            {
                var addressLabel = new Label { Margin = new Thickness(0, 16) };
                addressLabel.SetBinding(Label.TextProperty, "Address");

                var separator = new BoxView
                {
                    StyleClass = new List<string> { "formSeparatorCompact" },
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var textStack = new StackLayout
                {
                    Spacing = 4,
                    Margin = new Thickness(16, 0, 0, 0)
                };
                textStack.Children.Add(addressLabel);
                textStack.Children.Add(separator);

                var rowStack = new StackLayout { Spacing = 0 };
                rowStack.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
                rowStack.Children.Add(textStack);

                return new ViewCell { View = rowStack };
            });
        }
    }
}
