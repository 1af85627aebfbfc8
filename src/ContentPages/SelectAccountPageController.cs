/*
 * Loads user accounts, either with no parent or those under a given parent account, and exposes a
 * filtered copy for binding. The constructor starts GetItems without awaiting it, and GetItems
 * stores the full list in RawItems and derives Items. When a Filter change is reported, the
 * WhenPropertyChanged override re-derives Items. Taps, back and logout are passed on to navigation
 * and app-level controllers.
 */
using System;
using Mellavio.Base;
using Mellavio.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
	public class SelectAccountPageController : BasePageController
	{
		private string filter;
		public string Filter
		{
			get => filter;
			set
			{
				if (String.Equals(filter, value, StringComparison.Ordinal))
					return;

				filter = value;
				OnPropertyChanged();
			}
		}

		private List<UserAccount> items;
		public List<UserAccount> Items
		{
			get => items;
			private set
			{
				if (Object.Equals(items, value))
					return;

				items = value;
				OnPropertyChanged();
			}
		}

		private List<UserAccount> rawItems;
		private List<UserAccount> RawItems
		{
			get => rawItems;
			set
			{
				if (Object.Equals(rawItems, value))
					return;

				rawItems = value;
				OnPropertyChanged();
			}
		}

		public SelectAccountPageController(UserAccount parentAccount)
		{
			GetItems(parentAccount);
		}

		/// <summary>
		/// Items stays null until this request completes, because the constructor cannot await it.
		/// </summary>
		private async void GetItems(UserAccount account)
		{
			Hud.Show();

			// A null account selects the parameterless overload; otherwise the parent's number and
			// type are passed.
			var result = account == null ?
				await UserAccountController.GetAccounts()
				: await UserAccountController.GetAccounts(account.AccountNumber, account.AccountType);

			RawItems = result;
			UpdateItems();

			Hud.Dismiss();
		}

		public void Back(ContentPage page)
		{
			page.Navigation.PopAsync();
		}
		public void Logout(ContentPage page)
		{
			App.Instance.RequestLogout(page);
		}

		public void ItemTapped(UserAccount account, ContentPage page)
		{
			AuthenticationController.AccountSelected(account, page.Navigation);
		}

		protected override void WhenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Filter))
				UpdateItems();
		}

		private void UpdateItems()
		{
			// Filter text set before the load finishes is only applied when GetItems calls this.
			if (RawItems == null)
				return;

			// A blank or whitespace filter yields a fresh copy, so Items never shares a list with
			// RawItems and the new reference still raises a change.
			if (String.IsNullOrWhiteSpace(Filter))
				Items = new List<UserAccount>(RawItems);
			else
				Items = RawItems.FindAll(x => x.Contains(Filter));
		}
	}
}
