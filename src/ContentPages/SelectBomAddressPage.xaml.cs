/*
 * Shows the list of release addresses, uses a new controller as the binding context, and forwards
 * appearing, back presses and list selections to it.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio.ContentPages
{
	[DesignTimeVisible(true)]
	public partial class SelectBomAddressPage : ContentPage
	{
		private SelectBomAddressPageController controller;
		
		public SelectBomAddressPage()
		{
			InitializeComponent();
			
			controller = new SelectBomAddressPageController();
			BindingContext = controller;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			controller.OnAppearing();
		}

		private void OnBackPressed(object sender, EventArgs e)
		{
			controller.OnBackPressed();
		}

		private void OnSelectAddress(object sender, SelectedItemChangedEventArgs e)
		{
			// A selected item that is not a ReleaseAddress becomes null, which the controller
			// ignores.
			controller.SelectAddress(e.SelectedItem as Model.ReleaseAddress);
		}
	}
}
