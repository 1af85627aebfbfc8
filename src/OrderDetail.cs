/*
 * JSON model of one order line plus read-only display properties built from it. The raw fields
 * arrive under the names given in JsonProperty, and the three ship dates are integers that
 * ToJulianDate converts. The other derived properties join fields into labels or turn fields into
 * visibility flags. TextColor is the exception: it reads the shared late flag from AppContext
 * rather than any field of the line, so every line shows the same colour.
 */
using System;
using Newtonsoft.Json;
using System.Text;
using Xamarin.Forms;

namespace Mellavio
{
    public class OrderDetail
    {
        [JsonProperty("Sequence")]
        public int Sequence { get; set; }

        [JsonProperty("Item")]
        public string Item { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Quantity")]
        public int Quantity { get; set; }

        [JsonProperty("Mark")]
        public string Mark { get; set; }

        [JsonProperty("Supplier")]
        public string Supplier { get; set; }

        [JsonProperty("ShipDate")]
        public int ShipJulian { get; set; }

        [JsonProperty("ManShipDate")]
        public int ManShipJulian { get; set; }

        [JsonProperty("PromisedShipDate")]
        public int PromisedShipJulian { get; set; }

        [JsonProperty("CarrierName")]
        public string CarrierName { get; set; }

        [JsonProperty("TrackingNumber")]
        public string TrackingNumber { get; set; }

        [JsonProperty("TrackingURL")]
        public string TrackingURL { get; set; }

        [JsonProperty("Hold")]
        public string Hold { get; set; }

        [JsonProperty("InvoiceNumber")]
        public string InvoiceNumber { get; set; }

        [JsonProperty("InvoiceURL")]
        public string InvoiceURL { get; set; }

        [JsonProperty("PONumber")]
        public string PONumber { get; set; }

        [JsonProperty("DOCO")]
        public string DOCO { get; set; }

        [JsonProperty("DCTO")]
        public string DCTO { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("MatType")]
        public string MatType { get; set; }

        [JsonProperty("L2CommCode")]
        public string L2CommCode { get; set; }

        [JsonProperty("L2CommCodeDesc")]
        public string L2CommCodeDesc { get; set; }

        [JsonProperty("Notes")]
        public string Notes { get; set; }

        [JsonProperty("Original_Quantity")]
        public int Original_Quantity { get; set; }

        /// <summary>
        /// Built from Original_Quantity, not Quantity; for example Original_Quantity 5 and Item
        /// "A1" give "5 x A1".
        /// </summary>
        public string QuantityItem
        {
            get
            {
                StringBuilder b = new StringBuilder();
                b.Append(Original_Quantity.ToString() + " x ");
                b.Append(Item);

                return b.ToString();
            }
        }

        public int QuantityItemIpad => Original_Quantity;

        /// <summary>
        /// Document type, a space, then the number; a null part appends nothing but the space
        /// stays.
        /// </summary>
        public string OrderNumber
        {
            get
            {
                StringBuilder b = new StringBuilder();
                b.Append(DCTO);
                b.Append(" ");
                b.Append(DOCO);

                return b.ToString();
            }
        }

        public string Commercial
        {
            get
            {
                StringBuilder b = new StringBuilder();
                b.Append(L2CommCode);
                b.Append(" ");
                b.Append(L2CommCodeDesc);

                return b.ToString();
            }
        }

        /// <summary>
        /// A null result from ToJulianDate prints as an empty string instead of a date.
        /// </summary>
        public string PrintedShipDate => ShipJulian.ToJulianDate()?.ToString(Constants.dateFormat) ?? "";
        public string PrintedManShipDate => ManShipJulian.ToJulianDate()?.ToString(Constants.dateFormat) ?? "";
        public string PrintedPromisedShipDate => PromisedShipJulian.ToJulianDate()?.ToString(Constants.dateFormat) ?? "";
        /// <summary>
        /// Any non-blank Hold value shows the same fixed label; the value itself is not displayed.
        /// </summary>
        public string PrintedHold => string.IsNullOrWhiteSpace(Hold) ? "" : "ON HOLD";

        /// <summary>
        /// An invoice number of "0" means none: Invoice is then blank and IsInvoiceVisible false. A
        /// null InvoiceNumber throws here, since Equals is called on it.
        /// </summary>
        public string Invoice => InvoiceNumber.Equals("0") ? "" : InvoiceNumber;
        public bool IsInvoiceVisible => !InvoiceNumber.Equals("0");

        public bool IsTrackingVisible => !string.IsNullOrWhiteSpace(TrackingNumber);

        /// <summary>
        /// Red when AppContext.Current.IsLate is set, grey otherwise.
        /// </summary>
        public Color TextColor => AppContext.Current.IsLate ? Color.FromHex("#FF0000") : Color.FromHex("#808080");

        public bool HasNotes => !string.IsNullOrWhiteSpace(Notes);
    }
}
