using System;
using System.Runtime.CompilerServices;
using Mellavio.Base;
using Mellavio.Model;

namespace Mellavio.ContentPages
{
	/// <summary>
	/// Supplies a status page's header text and late-button color for one material, then checks
	/// that order details exist before navigating to them. The header names the current account.
	/// The late button takes the error color when the material's count is above zero. OrderDetails
	/// shows a busy indicator and then either pushes the detail list page or shows a toast.
	/// </summary>
	public class StatusPageController : BasePageController
	{
		public string HeaderText
		{
			get => headerText;
			private set
			{
				if (String.Equals(headerText, value, StringComparison.Ordinal))
					return;

				headerText = value;
				OnPropertyChanged();
			}
		}
		private string headerText;

		public Xamarin.Forms.Color LateButtonColor
		{
			get => lateButtonColor;
			private set
			{
				if (lateButtonColor == value)
					return;
				lateButtonColor = value;
				OnPropertyChanged();
			}
		}
		private Xamarin.Forms.Color lateButtonColor;

		private Material material;

		public StatusPageController(Material material)
		{
			this.material = material;
			HeaderText = "Select the Status of the order you wish to review for " + AppContext.Current.Account.AccountName;
			// A null material or a count of zero gives the primary color.
			LateButtonColor = material?.Count > 0 ? Constants.Colors.Error : Constants.Colors.Primary;
		}

		public async void OrderDetails(Xamarin.Forms.ContentPage page, Status status)
		{
			string toast = null;
			Hud.Show();
			try
			{
				// This result is used only to test for emptiness; the detail page receives
				// material and status instead.
				var result = await UserAccountController.GetOrderDetail(material.Type, status);
				if (result.Count == 0)
				{
					toast = "No items match this criteria.";
					return;
				}
				await page.Navigation.PushAsync(new OrderDetailListPage(material, status));
			}
			catch (Exception ex)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
				toast = ex.Message;
			}
			finally
			{
				// Runs on every path, including the early return, so the indicator is dismissed
				// before any toast appears.
				Hud.Dismiss();
				if (toast != null)
					Hud.ShowToast(toast);
			}
		}
	}
}
