/*
 * One VAS item row read from JSON. Type, item, description, note and quantity bind by property
 * name. The tracking fields use snake_case keys and cover quantities at each stage, integer-coded
 * dates, who released the item, order and invoice numbers, the invoice link, and the release and
 * PO numbers.
 */
using Mellavio.Utility;
using Newtonsoft.Json;
using System;

namespace Mellavio.Model
{
    public class VasItem
    {
        /// <summary>
        /// These five have no JsonProperty, so Newtonsoft matches them by property name, ignoring
        /// case when reading.
        /// </summary>
        public string Type { get; set; }

        public string Item { get; set; }

        public string Description { get; set; }

        public string Note { get; set; }

        public int Quantity { get; set; }

        [JsonProperty("mellavio_quantity")]
        public int MellavioQuantity { get; set; }

        [JsonProperty("delivered_quantity")]
        public int DeliveredQuantity { get; set; }

        [JsonProperty("original_order_quantity")]
        public int OriginalOrderQuantity { get; set; }

        [JsonProperty("released_not_delivered_quantity")]
        public int NotDeliveredQuantity { get; set; }


        /// <summary>
        /// Dates arrive as integers, not DateTime, and nothing in this class converts them.
        /// </summary>
        [JsonProperty("manufacturer_ship_date")]
        public int MfgDate { get; set; }

        [JsonProperty("release_date")]
        public int ReleaseDate { get; set; }

        [JsonProperty("delivered_date")]
        public int DeliveredDate { get; set; }

        [JsonProperty("invoice_date")]
        public int InvoiceDate { get; set; }


        [JsonProperty("released_by")]
        public string ReleasedBy { get; set; }

        [JsonProperty("entered_date")]
        public int EnteredDate { get; set; }

        [JsonProperty("order_number")]
        public int OrderNumber { get; set; }

        [JsonProperty("invoice_no")]
        public int InvoiceNumber { get; set; }


        [JsonProperty("invoice_url")]
        public string InvoiceURL { get; set; }

        [JsonProperty("release_no")]
        public string ReleaseNo { get; set; }


        [JsonProperty("po_number")]
        public string PoNumber { get; set; }


        /// <summary>
        /// Bound to the JSON key cart_quantity despite the property's name.
        /// </summary>
        [JsonProperty("cart_quantity")]
        public int ReleaseQuantity { get; set; }


        /// <summary>
        /// Search match over type, item, description, order number as decimal text, and note.
        /// Invoice, PO and release numbers are not searched.
        /// </summary>
        public bool ContainsString(string text) =>
            Type.ContainsString(text)
            || Item.ContainsString(text)
            || Description.ContainsString(text)
            || OrderNumber.ToString().ContainsString(text)
            || Note.ContainsString(text);
    }
}
