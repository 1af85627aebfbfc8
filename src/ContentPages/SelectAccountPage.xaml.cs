/*
 * Code-behind for an account selection page. It builds a controller from the parent account and
 * binds the page to it. It then forwards the back, logout and item-tap events to that controller.
 */
using System;
using Mellavio.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.ContentPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectAccountPage : ContentPage
	{
		SelectAccountPageController controller;

		public SelectAccountPage(UserAccount parentAccount)
		{
			InitializeComponent();
			controller = new SelectAccountPageController(parentAccount);
			BindingContext = controller;
		}

		void OnBack(object sender, EventArgs e)
		{
			controller.Back(this);
		}

		void OnLogout(object sender, EventArgs e)
		{
			controller.Logout(this);
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Only UserAccount rows are handled. After forwarding, the selection is cleared so the
			// row loses its highlight and can be tapped again.
			if (e.Item is UserAccount acc)
			{
				controller.ItemTapped(acc, this);
				((ListView)sender).SelectedItem = null;
			}
		}
	}
}
