/*
 * Edits the delivery details of the shared cart before it is released. The constructor reads the
 * cart into bindable fields, SaveCart writes them back and persists the cart, and Submit saves,
 * releases and returns to the VAS page. Leaving the page also saves, so edits survive a trip to
 * the address page and back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Mellavio.Base;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Mellavio
{
    public class ReleaseDetailsPageController : BasePageController
    {

        string address;
        public string Address
        {
            get => address;
            private set => SetProperty(ref address, value, nameof(Address));
        }

        DateTime deliverMinDate;
        public DateTime DeliverMinDate
        {
            get => deliverMinDate;
            set => SetProperty(ref deliverMinDate, value, nameof(DeliverMinDate));
        }

        DateTime deliverDate;
        public DateTime DeliverDate
        {
            get => deliverDate;
            set => SetProperty(ref deliverDate, value, nameof(DeliverDate));
        }

        string contact;
        public string Contact
        {
            get => contact;
            set => SetProperty(ref contact, value, nameof(Contact));
        }

        string notes;
        public string Notes
        {
            get => notes;
            set => SetProperty(ref notes, value, nameof(Notes));
        }

        string releaseNo;
        public string ReleaseNo
        {
            get => releaseNo;
            set => SetProperty(ref releaseNo, value, nameof(ReleaseNo));
        }

        string submitButtonText;
        public string SubmitButtonText
        {
            get => submitButtonText;
            private set => SetProperty(ref submitButtonText, value, nameof(SubmitButtonText));
        }

        public ReleaseDetailsPageController()
        {
            DeliverDate = DateTime.Now.AddDays(2);

            var cart = AppContext.Current.Cart;

            Address = cart.AddressOverrideFlag == false
                ? cart.DeliveredTo?.Address ?? ""
                : $"{cart.MailingName}, {cart.AddressLine1}, {cart.AddressLine2}, {cart.State}, {cart.City}, {cart.Zip}";

            // For that customer name no minimum is set, so the date keeps its default minimum;
            // Submit still applies the two-day rule to everyone.
            if(AppContext.Current.Authentication.CustomerName != "MELLAVIO ELECTRIC")
            {
                DeliverMinDate = DateTime.Now.AddDays(2);
            }
            

            // Replaces the earlier default with the cart's saved date when one exists.
            DeliverDate = cart?.DeliverOn ?? DateTime.Now.AddDays(2);
            Contact = cart?.Contact ?? "";
            Notes = cart?.Notes ?? "";
            ReleaseNo = cart?.ReleaseNo ?? "";
            SubmitButtonText = AppContext.Current.AllowVasRelease ? "Release" : "Submit";

        }

        public async void OnDisappearing()
        {
            await SaveCart();
        }



        public async void Submit(ContentPage page)
        {


            // Dates earlier than two days from today are rejected; for example, today plus one day
            // fails and today plus two days passes.
            if (DeliverDate < DateTime.Today.AddDays(2))
            {
                Hud.ShowToast("Please choose a date!");
                return;
            }
            Hud.Show();
            try
			{
                // Fields are saved first so the release uses the values shown on screen.
                await SaveCart();
                await CartController.ReleaseCart();

                Hud.Dismiss();
                await PopToVas(page);
                Hud.ShowToast("Success");
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
                Hud.Dismiss();
                Hud.ShowToast(ex.Message);

            }
        }

        async Task PopToVas(ContentPage parentPage)
        {

            // Reversed so that index 0 is this page. Pages from index 1 up to the nearest VasPage
            // are removed, then this page is popped. For example, a stack of VasPage, list,
            // address and details ends at VasPage.
            var pageStack = parentPage.Navigation.NavigationStack.Reverse().ToList();
            for (int i = 1; i < pageStack.Count; i++)
            {
                var page = pageStack[i];

                if (page is VasPage)
                {
                    break;
                }

                parentPage.Navigation.RemovePage(page);
            }


            await parentPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Address is not written back; only the editable fields are copied before the cart is
        /// persisted.
        /// </summary>
        async Task SaveCart()
        {
            var cart = AppContext.Current.Cart;
            cart.DeliverOn = DeliverDate;
            cart.Contact = Contact;
            cart.Notes = Notes;
            cart.ReleaseNo = ReleaseNo;

            await CartController.SaveCart();
        }
    }
}
