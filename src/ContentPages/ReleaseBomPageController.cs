/*
 * Collects delivery details for releasing the cart's items and posts one transaction per cart
 * line; on success it clears the cart and returns to the root page. The constructor reads the
 * address and delivery method from the shared cart in AppContext. ShowDeliveryPopup writes a
 * chosen method back to that cart and to Method. Submit locks the button, runs SubmitCart to build
 * and post the transactions from the cart and the bound fields, then either navigates or shows a
 * toast.
 */
using System;
using Mellavio.Base;
using Mellavio.Controllers;
using Mellavio.Model;
using Xamarin.Forms;

namespace Mellavio.ContentPages
{
	public class ReleaseBomPageController : BasePageController
	{
		private string _deliverTo;
		private string _method;
		private DateTime _deliverOn;
		private string _contact;
		private string _notes;
		private string _poOverride;
		private string _releaseNo;

		/// <summary>
		/// POOverride, Contact, Notes and ReleaseNo are edited on the page and copied unchanged
		/// into every transaction at submit.
		/// </summary>
		public string POOverride
		{
			get => _poOverride;
			set
			{
				if (string.Equals(_poOverride, value, StringComparison.Ordinal)) return;
				_poOverride = value;
				OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// DeliverTo and Method are display-only: the constructor sets them from the cart, and a
		/// popup choice sets Method again.
		/// </summary>
		public string DeliverTo
		{
			get => _deliverTo;
			private set
			{
				if (string.Equals(_deliverTo, value, StringComparison.Ordinal)) return;
				_deliverTo = value;
				OnPropertyChanged();
			}
		}

		public string Method
		{
			get => _method;
			private set
			{
				if (string.Equals(_method, value, StringComparison.Ordinal)) return;
				_method = value;
				OnPropertyChanged();
			}
		}

		public DateTime DeliverOn
		{
			get => _deliverOn;
			set
			{
				if (DateTime.Equals(_deliverOn, value)) return;
				_deliverOn = value;
				OnPropertyChanged();
			}
		}

		public string Contact
		{
			get => _contact;
			set
			{
				if (string.Equals(_contact, value, StringComparison.Ordinal)) return;
				_contact = value;
				OnPropertyChanged();
			}
		}

		public string Notes
		{
			get => _notes;
			set
			{
				if (string.Equals(_notes, value, StringComparison.Ordinal)) return;
				_notes = value;
				OnPropertyChanged();
			}
		}

		public string ReleaseNo
		{
			get => _releaseNo;
			set
			{
				if (string.Equals(_releaseNo, value, StringComparison.Ordinal)) return;
				_releaseNo = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Starts true so the button works before the first send.
		/// </summary>
		private bool _isSubmitEnabled = true;

		public bool IsSubmitEnabled
		{
			get => _isSubmitEnabled;
			private set
			{
				if (_isSubmitEnabled == value) return;
				_isSubmitEnabled = value;
				OnPropertyChanged();
			}
		}

		public ReleaseBomPageController()
		{
			var cart = AppContext.Current.BomCart;
			DeliverTo = cart.ReleaseAddress.Address;
			// If no delivery item's key matches the cart's method, the page shows "N/A".
			Method = DeliveryController.Items.Find(x => x.Key.Equals(cart.DeliveryMethod))?.Value ?? "N/A";
			// Defaults the requested date to two days from now, including the current time of day.
			DeliverOn = DateTime.Now.AddDays(2);
		}
		internal async void ShowDeliveryPopup()
		{
			var model = new CustomControls.Delivery.DeliveryPopupPageModel
			{
				Title = "Delivery Method",
				PickerData = DeliveryController.Items.ConvertAll(x => new CustomControls.Delivery.DeliveryItem { Key = x.Key, Value = x.Value })
			};
			// Preselects the cart's current method; this stays null if no key matches.
			model.SelectedItem = model.PickerData.Find(x => x.Key.Equals(AppContext.Current.BomCart.DeliveryMethod));

			model.HandleSubmit += async delegate (object sender, EventArgs e)
			{
				// The key goes to the cart, where SubmitCart reads it as FreightCode; the value is
				// only for display.
				AppContext.Current.BomCart.DeliveryMethod = model.SelectedItem.Key;
				Method = model.SelectedItem.Value;
				await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
			};

			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new CustomControls.Delivery.DeliveryPopup(model), true);
		}

		internal async void Submit()
		{
			// Disabled while posting to block repeat taps, and re-enabled on both outcomes before
			// they are handled.
			IsSubmitEnabled = false;
			Hud.Show();
			var success = await SubmitCart();
			Hud.Dismiss();
			IsSubmitEnabled = true;

			if (success)
			{
				// The cart is removed only after a successful post, so a failed submit keeps it
				// for a retry.
				await BomController.RemoveCart();
				await App.Instance.MainNavigationPage.PopToRootAsync();
			}
			else
			{
				Hud.ShowToast("Error saving cart");
			}
		}

		private async System.Threading.Tasks.Task<bool> SubmitCart()
		{
			try
			{
				var cart = AppContext.Current.BomCart;
				// Converted once, so every line carries the same requested date.
				var deliveryJulian = DeliverOn.ToJulian();
				var an8 = AppContext.Current.AccountNumber;
				var user = AppContext.Current.User;

				var transactions = new System.Collections.Generic.List<Model.BomTransaction>();
				// One transaction per cart item; an empty cart posts an empty list.
				foreach (var item in cart.Items)
				{
					var material = item.Material;

					transactions.Add(new Model.BomTransaction
					{
						An8 = an8,
						CustomerPo = material.CustomerPO,
						MellavioItemNo = material.MellavioItemNumber,
						PoLineNo = material.POLineNumber,
						Quantity = item.Quantity,
						CustomerItemNo = material.CustomerItemNumber,
						FreightCode = cart.DeliveryMethod,
						RequestedDate = deliveryJulian,
						ShipTo = cart.ReleaseAddress.ShipTo,
						Contact = Contact, 
						Notes = Notes,
						User = user,
						POOverride = POOverride,
						ReleaseNo = ReleaseNo
					});
				}
				
				var result = await BomController.PostBomCart(transactions);

				// A null result, or a Success that is false or null, counts as failure.
				if (result?.Success != true)
				{
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				// Any exception is logged and reported as false, so Submit shows the error toast.
				Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
				return false;
			}
		}
	}
}
