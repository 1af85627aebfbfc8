/*
 * Lists the lines in AppContext.Current.OrderDetails under a material-and-status title, using a
 * phone or tablet row template. A search box narrows the list and a clear action restores it. Row
 * buttons open invoice or tracking links, or push a NotesPage with the row's notes.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailListPage : ContentPage
    {
        public OrderDetailListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Material and status only shape the header; the rows are the full shared order detail
        /// list, not filtered by either value.
        /// </summary>
        public OrderDetailListPage(Material material, Status status)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            listView.ItemsSource = AppContext.Current.OrderDetails;
            // Enum.GetName gives the member name, so status Late produces a title ending in "Late
            // Lines"; an undefined value yields null and leaves that word empty.
            headerView.Title = $"{Enum.GetName(typeof(MaterialType), material.Type)} {Enum.GetName(typeof(Status), status)} Lines";
            // Tablet and desktop get tabletTemplate; every other idiom, phone included, falls back
            // to phoneTemplate.
            listView.ItemTemplate = Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop ? (DataTemplate)Resources["tabletTemplate"] : (DataTemplate)Resources["phoneTemplate"];
        }

        #region Actions
        private void OnLogout(object sender, EventArgs e)
        {
            App.Instance.RequestLogout(this);
        }

        private void OnFilter(object sender, EventArgs e)
        {
            var list = AppContext.Current.OrderDetails;
            // Blank or whitespace-only search text skips filtering, so the full list is shown
            // again.
            if (!string.IsNullOrWhiteSpace(searchView.Text))
            {
                var text = searchView.Text.Trim();
                // A line matches if any of the six fields contains the trimmed text; ToList
                // materializes the result so Count and First work below.
                list = list.Where(x => x.Item.ContainsString(text) ||
                                       x.Description.ContainsString(text) ||
                                       x.Mark.ContainsString(text) ||
                                       x.Invoice.ContainsString(text) ||
                                       x.PONumber.ContainsString(text) ||
                                       x.OrderNumber.ContainsString(text)).ToList();
            }

            listView.ItemsSource = list;

            // Scrolls to the top of the new results; an empty result leaves the list unscrolled.
            if (list != null && list.Count > 0)
            {
                var item = list.First();
                listView.ScrollTo(item, ScrollToPosition.Start, true);
            }
        }

        private void OnClear(object sender, EventArgs e)
        {
            searchView.Text = "";
            listView.ItemsSource = AppContext.Current.OrderDetails;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void OnShowInvoice(object sender, EventArgs e)
        {
            var orderDetail = (sender as Button).BindingContext as OrderDetail;
            if (!string.IsNullOrWhiteSpace(orderDetail.InvoiceURL))
            {
                Device.OpenUri(new Uri(orderDetail.InvoiceURL));
            }
            else
            {
                Hud.ShowToast("No data to show");
            }
        }

        private void OnShowTracking(object sender, EventArgs e)
        {
            var orderDetail = (sender as Button).BindingContext as OrderDetail;
            if (!string.IsNullOrWhiteSpace(orderDetail.TrackingURL))
            {
                Device.OpenUri(new Uri(orderDetail.TrackingURL));
            }
            else
            {
                Hud.ShowToast("No data to show");
            }
        }

        private async void OnNotesButton(object sender, EventArgs e)
        {
            // Reads the row from CommandParameter, unlike the invoice and tracking handlers, which
            // use the button's BindingContext.
            var orderDetail = (sender as Button).CommandParameter as OrderDetail;
            await Navigation.PushAsync(new NotesPage(orderDetail.Notes));
        }
        #endregion
    }
}
