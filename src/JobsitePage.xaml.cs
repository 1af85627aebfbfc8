/*
 * Code-behind for a page that forwards user actions to a JobsitePageController, which is built
 * from the given VasType and serves as the page's binding context. Each event handler takes the
 * bound VasListItem or link string from its sender and passes it to the controller. The controller
 * is also told when the page disappears.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobsitePage
    {
        private readonly JobsitePageController controller;
        public JobsitePage(VasType type)
        {
            InitializeComponent();

            controller = new JobsitePageController(type);
            BindingContext = controller;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            controller.OnDisappearing();
        }

        void OnRemoveItem(object sender, EventArgs e)
        {
            // Relies on the tapped StackLayout's first gesture recognizer being a
            // TapGestureRecognizer whose CommandParameter holds the item.
            var item = (((StackLayout)sender).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as VasListItem;
            controller.RemoveItem(item);
        }

        void OnQuantityChanged(Entry sender, TextChangedEventArgs e)
        {
            // Blank text is left as is, so the user can clear the field before typing a new
            // number.
            if (string.IsNullOrWhiteSpace(sender.Text))
            {
                return;
            }

            if (!int.TryParse(e.NewTextValue, out var number))
            {
                // Non-numeric input is reverted to the previous text.
                sender.Text = e.OldTextValue;
                return;
            }

            var item = sender.BindingContext as VasListItem;

            var result = controller.QuantityChanged(item, number);

            // Shows the value the controller returned rather than the typed one.
            sender.Text = result.ToString();
        }

        void OnRelease(object sender, EventArgs e)
        {
            controller.Release(this);
        }

        void OnCartButton(object sender, EventArgs e)
        {
            var item = (sender as Button).CommandParameter as VasListItem;
            controller.EditCart(item);
        }

        void OnLinkButton(object sender, EventArgs e)
        {
            var link = (sender as Button).CommandParameter as string;
            // The returned task is not awaited, and a link that is not an absolute URI makes the
            // Uri constructor throw.
            Launcher.TryOpenAsync(new Uri(link));
        }
    }
}
