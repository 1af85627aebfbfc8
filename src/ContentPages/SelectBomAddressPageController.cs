/*
 * Each time the page appears, it loads the current account's release addresses. Picking one stores
 * it on the shared cart and pushes the delivery page.
 */
using System;
using System.Collections.Generic;
using Mellavio.Base;
using Mellavio.Controllers;
using Mellavio.Model;

namespace Mellavio.ContentPages
{
	public class SelectBomAddressPageController : BasePageController
	{
		private List<ReleaseAddress> _items;

		public List<ReleaseAddress> Items
		{
			get => _items;
			private set
			{
				// Equals compares list references, so a different list instance from a reload
				// raises a change.
				if (Equals(_items, value)) return;
				_items = value;
				OnPropertyChanged();
			}
		}
		public async void OnAppearing()
		{
			Hud.Show();
			try
			{
				Items = await BomController.GetAddressList(AppContext.Current.AccountNumber);
				Hud.Dismiss();
			}
			catch (Exception e)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
				Hud.Dismiss();
				// On failure Items keeps its previous value.
				Hud.ShowToast("Error loading data");
			}
		}

		public async void SelectAddress(ReleaseAddress address)
		{
			// A cleared selection arrives as null and picks nothing.
			if (address == null) return;
			// The release page later reads this address for DeliverTo and for each transaction's
			// ShipTo.
			AppContext.Current.BomCart.ReleaseAddress = address;
			await App.Instance.MainNavigationPage.PushAsync(new SelectBomDeliveryPage());
		}
	}
}
