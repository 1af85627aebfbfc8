/*
 * Backs one item list screen for a given VasType by turning each fetched item into a flat sequence
 * of label and value rows, which a template selector renders by row kind. The constructor starts
 * the fetch without awaiting it. Init and UpdateValues then build Values, and each change to
 * Filter rebuilds it from the cached Items. Cart edits arrive through QuantityChanged for inline
 * fields, or through the shared QuantityPopup, whose OK button runs HandlePopupClosure for the row
 * that EditCart remembered. On the ReleaseCart screen the cart is saved when the page disappears,
 * and Release moves on to the address page or the release details page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Mellavio.Base;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Mellavio
{
    public class JobsitePageController : BasePageController
    {
        string title;
        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value, nameof(Title));
        }

        bool isSearchVisible;
        public bool IsSearchVisible
        {
            get => isSearchVisible;
            private set => SetProperty(ref isSearchVisible, value, nameof(IsSearchVisible));
        }

        bool isReleaseVisible;
        public bool IsReleaseVisible
        {
            get => isReleaseVisible;
            private set => SetProperty(ref isReleaseVisible, value, nameof(IsReleaseVisible));
        }

        string releaseButtonText;
        public string ReleaseButtonText
        {
            get => releaseButtonText;
            private set => SetProperty(ref releaseButtonText, value, nameof(ReleaseButtonText));
        }

        string filter;
        public string Filter
        {
            get => filter;
            set => SetProperty(ref filter, value, nameof(Filter));
        }

        /// <summary>
        /// Flat row list bound to the view; UpdateValues replaces it as a whole, so each rebuild
        /// raises one change notification.
        /// </summary>
        List<VasListItem> values;
        public List<VasListItem> Values
        {
            get => values;
            set => SetProperty(ref values, value, nameof(Values));
        }

        VasType type;
        VasType Type
        {
            get => type;
            set => SetProperty(ref type, value, nameof(Type));
        }
        
        /// <summary>
        /// Unfiltered items from the last fetch; Filter is applied to this list on every rebuild,
        /// so typing in the filter needs no refetch.
        /// </summary>
        List<VasItem> items;
        List<VasItem> Items
        {
            get => items;
            set => SetProperty(ref items, value, nameof(Items));
        }

        /// <summary>
        /// Row whose cart quantity the popup is editing; EditCart sets it and every OK press of the
        /// popup clears it.
        /// </summary>
        VasListItem selectedItem;
        VasListItem SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value, nameof(SelectedItem));
        }

        /// <summary>
        /// A single popup instance is reused for every edit, and its OK handler is attached once,
        /// in the constructor.
        /// </summary>
        QuantityPopup Popup;

        public JobsitePageController(VasType type)
        {
            Type = type;
            Popup = new QuantityPopup();
            Popup.OkButton.Clicked += HandlePopupClosure;
            Title = type.PrintedName();
            // The release button is shown only on the cart screen.
            IsReleaseVisible = type == VasType.ReleaseCart;
            // The label depends on whether the account may release directly.
            ReleaseButtonText = AppContext.Current.AllowVasRelease ? "Release" : "Submit";
            // The fetch is not awaited here, so Values stays null until it completes.
            Init().Forget();
        }

        /// <summary>
        /// QuantityChanged adds edits to the cart without saving, so this save on leaving the cart
        /// screen persists them; failures are tracked and shown, not rethrown.
        /// </summary>
        public async void OnDisappearing()
        {
            
            if (Type == VasType.ReleaseCart)
            {
                try
                {
                    await CartController.SaveCart();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Hud.ShowToast(ex.Message);
                }
            }
        }


        /// <summary>
        /// Refetches items for this screen's type and rebuilds the rows with the current filter;
        /// RemoveItem and HandlePopupClosure reuse it to refresh the list.
        /// </summary>
        async Task Init()
        {
            Items = await VasController.GetVasItemList(Type);
            UpdateValues();


        }

        /// <summary>
        /// Only Filter changes trigger a rebuild; other properties are ignored, including Values
        /// set by the rebuild itself, which would otherwise loop.
        /// </summary>
        protected override void WhenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Filter))
            {
                UpdateValues();
            }
        }

        /// <summary>
        /// Builds the rows for each item in a fixed order: an optional delete button, type,
        /// type-specific quantities, History-only details, item #, description, PO #, notes,
        /// optional cart rows, then a separator. For example, a ReleaseCart item yields nine rows:
        /// delete, Type, editable Quantity, Orig. Qty, Item #, Desc, PO #, Notes and the separator.
        /// </summary>
        void UpdateValues()
        {
            List<VasListItem> vasList = new List<VasListItem>();
            // A blank filter keeps every item; otherwise only items matched by ContainsString
            // remain. The list is null while no items are loaded.
            List<VasItem> list = string.IsNullOrWhiteSpace(Filter) ? Items :  Items?.FindAll(x => x.ContainsString(Filter));

            // Returning early leaves the previous Values untouched rather than clearing it.
            if (list == null)
            {
                return;
            }

            foreach (var item in list)
            {
                if (Type == VasType.ReleaseCart)
                {
                    vasList.Add(new VasListItem
                    {
                        Item = item,
                        Type = ViewListItem.DeleteButton
                    });
                }

                vasList.Add(GetTypeItem(item));

                // AllItems shows the full quantity breakdown plus the manufacturer ship date;
                // every other type shows one quantity and the original order quantity.
                if (Type == VasType.AllItems)
                {
                    vasList.Add(GetMellavioQty(item, Type));
                    vasList.Add(GetOriginalOrderQty(item, Type));
                    vasList.Add(GetNotDeliveredQty(item));
                    vasList.Add(GetJobsiteQty(item));
                    vasList.Add(GetMfgDate(item));
                }
                else
                {
                    vasList.Add(GetQuantityItem(item, Type));
                    vasList.Add(GetOriginalOrderQty(item, Type));
                }


                // History adds release details, and the shipping invoice row is left out when
                // GetShippingInvoice returns null.
                if (Type == VasType.History)
                {
                    vasList.Add(GetEnteredDate(item));
                    vasList.Add(GetInvoiceDate(item));
                    vasList.Add(GetReleaseByItem(item));
                    vasList.Add(GetOrderNumber(item));
                    var invoice = GetShippingInvoice(item);
                    if (invoice != null)
                    {
                        vasList.Add(invoice);
                    }
                    vasList.Add(GetReleaseNo(item));
                    vasList.Add(GetPoNumber(item));

                }

                
                vasList.Add(GetItemName(item));
                vasList.Add(GetDescItem(item));
                vasList.Add(GetPoNumberItem(item));
                vasList.Add(GetNotesItem(item));

                if (Type == VasType.AtMellavio || Type == VasType.AllItems)
                {
                    // Cart rows appear only if the account allows the cart. AtMellavio items
                    // always qualify; in AllItems an item needs a positive AllItems quantity.
                    if (AppContext.Current.AllowVasCart && (Type == VasType.AtMellavio || item.CurrentQuantity(VasType.AllItems) > 0))
                    {
                        vasList.Add(GetCartQuantityItem(item));

                        vasList.Add(new VasListItem
                        {
                            Item = item,
                            Type = ViewListItem.CartButton
                        });
                    }
                }



                // Separator rows carry no Item.
                vasList.Add(new VasListItem
                {
                    Type = ViewListItem.Separator
                });
            }

            // Assigned once, after building, so the view receives one complete list.
            Values = vasList;
        }

        VasListItem GetTypeItem(VasItem item)
        {
            return new VasListItem
            {
                Title = "Type",
                Value = item.Type,
                Item = item,
                Type = ViewListItem.Default
            };
        }

        VasListItem GetItemName(VasItem item)
        {
            return new VasListItem
            {
                Title = "Item #",
                Value = item.Item,
                Item = item,
                Type = ViewListItem.Default
            };
        }


        /// <summary>
        /// No Item is attached to this row, and the value is empty text when ToJulianDate yields
        /// null.
        /// </summary>
        VasListItem GetInvoiceDate(VasItem item)
        {
            return new VasListItem
            {
                Title = "Invoice Date",
                Value = item.InvoiceDate.ToJulianDate()?.ToString(Constants.dateFormat) ?? "",
                Type = ViewListItem.Default
            };
        }

        VasListItem GetDescItem(VasItem item)
        {
            return new VasListItem
            {
                Title = "Desc",
                Value = item.Description,
                Item = item,
                Type = ViewListItem.Default
            };
        }

        VasListItem GetNotesItem(VasItem item)
        {
            return new VasListItem
            {
                Title = "Notes",
                Value = item.Note,
                Item = item,
                Type = ViewListItem.Default
            };
        }

        VasListItem GetPoNumberItem(VasItem item)
        {
            return new VasListItem
            {
                Title = "PO #",
                Value = item.PoNumber,
                Item = item,
                Type = ViewListItem.Default
            };
        }


        /// <summary>
        /// Shows the quantity already in the cart for this item, or "0" when the item has no cart
        /// entry.
        /// </summary>
        VasListItem GetCartQuantityItem(VasItem item)
        {
            var cartItem = item.CartItem();

            return new VasListItem
            {
                Title = "Release Qty",
                Value = cartItem?.Quantity.ToString() ?? "0",
                Item = item,
                Type = ViewListItem.Default
            };
        }
        VasListItem GetMellavioQty(VasItem item, VasType type)
        {
            return new VasListItem
            {
                Title = "At Mellavio",
                Value = item.MellavioQuantity.ToString(),
                Item = item,
                Type = ViewListItem.Default
            };
        }

        VasListItem GetOriginalOrderQty(VasItem item, VasType type)
        {
            return new VasListItem
            {
                Title = "Orig. Qty",
                Value = item.OriginalOrderQuantity.ToString(),
                Item = item,
                Type = ViewListItem.Default
            };
        }

        VasListItem GetJobsiteQty(VasItem item)
        {
            return new VasListItem
            {
                Title = "At Jobsite",
                Value = item.DeliveredQuantity.ToString(),
                Item = item,
                Type = ViewListItem.Default
            };
        }
        VasListItem GetNotDeliveredQty(VasItem item)
        {
            return new VasListItem
            {
                Title = "Pending Delivery",
                Value = item.NotDeliveredQuantity.ToString(),
                Item = item,
                Type = ViewListItem.Default
            };
        }



        VasListItem GetRequestDate(VasItem item)
        {
            return new VasListItem
            {
                Title = "Request Date",
                Value = item.ReleaseDate.ToJulianDate()?.ToString(Constants.dateFormat) ?? "",
                Type = ViewListItem.Default
            };
        }

        VasListItem GetDeliveredDate(VasItem item)
        {
            return new VasListItem
            {
                Title = "Delivered Date",
                Value = item.DeliveredDate.ToJulianDate()?.ToString(Constants.dateFormat) ?? "",
                Type = ViewListItem.Default
            };
        }

        /// <summary>
        /// Unlike the invoice date, a null conversion here leaves Value null instead of empty text.
        /// </summary>
        VasListItem GetEnteredDate(VasItem item)
        {
            return new VasListItem
            {
                Title = "Entered Date",
                Value = item.EnteredDate.ToJulianDate()?.ToString(Constants.dateFormat),
                Type = ViewListItem.Default
            };
        }

        VasListItem GetReleaseByItem(VasItem item)
        {
            return new VasListItem
            {
                Title = "Release By",
                Value = item.ReleasedBy,
                Type = ViewListItem.Default
            };
        }

        /// <summary>
        /// An order number of zero or less shows as empty text; for example, 0 gives "" and 1234
        /// gives "1234".
        /// </summary>
        VasListItem GetOrderNumber(VasItem item)
        {
            return new VasListItem
            {
                Title = "Order Number",
                Value = item.OrderNumber > 0 ? item.OrderNumber.ToString() : "",
                Type = ViewListItem.Default
            };
        }

        /// <summary>
        /// Returns null for invoice numbers below 1 so the caller omits the row. With a URL the row
        /// becomes a link button that carries it; without one it is plain text.
        /// </summary>
        VasListItem GetShippingInvoice(VasItem item)
        {
            if(item.InvoiceNumber < 1)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(item.InvoiceURL))
            {
                return new VasListItem
                {
                    Title = "Shipping Invoice",
                    Value = item.InvoiceNumber.ToString(),
                    Item = item,
                    Type = ViewListItem.Default
                };
            }
            else
            {
                return new VasListItem
                {
                    Title = "Shipping Invoice",
                    Value = item.InvoiceNumber.ToString(),
                    Link = item.InvoiceURL,
                    Item = item,
                    Type = ViewListItem.LinkButton
                };
            }

        }



        /// <summary>
        /// The quantity comes from CurrentQuantity for the screen's type. On the cart screen the
        /// row is an editable quantity field, and on History it is labelled as the released
        /// quantity.
        /// </summary>
        VasListItem GetQuantityItem(VasItem item, VasType type)
        {
            var qty = item.CurrentQuantity(type);


            return new VasListItem
            {
                Title = type == VasType.History ? "Release Qty" : "Quantity",
                Value = qty.ToString(),
                Item = item,
                Type = type == VasType.ReleaseCart ? ViewListItem.QuantityField : ViewListItem.Default
            };
        }

        VasListItem GetMfgDate(VasItem item)
        {
            return new VasListItem
            {
                Title = "Mfg Ship Date",
                Value = item.MfgDate.ToJulianDate()?.ToString(Constants.dateFormat),
                Type = ViewListItem.Default
            };
        }

        VasListItem GetReleaseNo(VasItem item)
        {
            return new VasListItem
            {
                Title = "Release No",
                Value = item.ReleaseNo,
                Item = item,
                Type = ViewListItem.Default
            };
        }


        VasListItem GetPoNumber(VasItem item)
        {
            return new VasListItem
            {
                Title = "PO Number",
                Value = item.PoNumber,
                Item = item,
                Type = ViewListItem.Default
            };
        }
        /// <summary>
        /// Removes the row's item from the cart, then refetches the list; the progress indicator is
        /// dismissed on both success and failure.
        /// </summary>
        public async void RemoveItem(VasListItem item)
        {
            Hud.Show();
            try
            {
                await CartController.RemoveCartItem(item.Item);
                await Init();
                Hud.ShowToast("Success");
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
                Hud.ShowToast(ex.Message);
            }
            finally {
                Hud.Dismiss();
            }
        }

        /// <summary>
        /// Returns the quantity the field should display. A rejected value reverts to the cart's
        /// existing quantity when there is one; with no cart entry the rejected value is returned
        /// unchanged and nothing is added. For example, if the cart holds 4 and 9 is rejected, 4 is
        /// returned.
        /// </summary>
        public int QuantityChanged(VasListItem item, int quantity)
        {
            if (!VasController.CheckQuantityInReleaseScreen(quantity, item.Item))
            {
                var cartItem = item.Item.CartItem();

                if (cartItem != null)
                {
                    return cartItem.Quantity;

                }

                Hud.ShowToast("Quantity not accepted!");
                return quantity;

            }

            // Accepted values go to the cart under this screen's type; nothing is saved here, and
            // OnDisappearing persists the cart screen's edits.
            CartController.AddToCart(item.Item, quantity, Type);
            return quantity;
        }



        /// <summary>
        /// Stops with a message when there are no rows. A cart without a delivery address goes to
        /// the address page first; otherwise the flow goes straight to release details.
        /// </summary>
        public async void Release(ContentPage page)
        {

            if (Values?.Count == 0)
            {
                Hud.ShowToast("No items for Release!");
                return;
            }

            if (AppContext.Current.Cart.DeliveredTo == null)
            {
                await page.Navigation.PushAsync(new AddressPage());
            }
            else
            {
                await page.Navigation.PushAsync(new ReleaseDetailsPage());
            }
        }

        /// <summary>
        /// Remembers the row for HandlePopupClosure and titles the popup with the item and its
        /// total quantity for this type.
        /// </summary>
        public async void EditCart(VasListItem item)
        {
            SelectedItem = item;

            var total = VasController.GetTotalQuantity(item.Item, Type);

            Popup.UpdateTitle(item.Item, total);

            await PopupNavigation.Instance.PushAsync(Popup);
        }

        /// <summary>
        /// Applies the popup quantity to the remembered item, then saves, closes the popup and
        /// reloads. If any step fails, the popup stays open and the error is shown. SelectedItem is
        /// cleared in every outcome, so a second OK without a new EditCart is rejected.
        /// </summary>
        async void HandlePopupClosure(object sender, EventArgs e)
        {
            Hud.Show();
            try
            {
                if (SelectedItem == null)
                {
                    // Reached when OK is pressed with no row remembered; the popup stays open.
                    Hud.ShowToast("Quantity not accepted!");
                }
                else
                {
                    CartController.AddToCart(SelectedItem.Item, Popup.Quantity, Type);

                    await CartController.SaveCart();

                    await PopupNavigation.Instance.PopAsync();

                    await Init();
                }
                Hud.Dismiss();


            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);

                Hud.Dismiss();
                Hud.ShowToast(ex.Message);
            }
            finally
            {
                SelectedItem = null;
            }
        }
    }
}
