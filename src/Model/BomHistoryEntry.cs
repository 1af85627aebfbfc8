/*
 * One past BOM order line from the server, with derived display values. The raw integer date is
 * converted to a date, and an invoice number of "0" is treated as no invoice.
 */
using Mellavio.Utility;
using Newtonsoft.Json;
using System;

namespace Mellavio.Model
{
    public class BomHistoryEntry
    {
        /// <summary>
        /// Integer-coded date that OrderDate converts through ToJulianDate.
        /// </summary>
        [JsonProperty("order_date")]
        public int OrderDateRaw { get; set; }

        [JsonProperty("order_no")]
        public int OrderNo { get; set; }

        [JsonProperty("cost_code")]
        public string CostCode { get; set; }

        [JsonProperty("customer_po")]
        public string CustomerPo { get; set; }

        [JsonProperty("po_override")]
        public string POOverride { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        [JsonProperty("customer_item_no")]
        public string CustomerItemNo { get; set; }

        [JsonProperty("mellavio_item_no")]
        public string MellavioItemNo { get; set; }

        [JsonProperty("invoice_no")]
        public string InvoiceNumber { get; set; }

        [JsonProperty("invoice_url")]
        public string InvoiceURL { get; set; }

        [JsonProperty("release_no")]
        public string ReleaseNo { get; set; }

        public DateTime? OrderDate => OrderDateRaw.ToJulianDate();
        /// <summary>
        /// InvoiceNumber must be non-null because Equals is called on it. A value of "0" yields an
        /// empty Invoice and makes IsInvoiceVisible false.
        /// </summary>
        public string Invoice => InvoiceNumber.Equals("0") ? "" : InvoiceNumber;
        public bool IsInvoiceVisible => !InvoiceNumber.Equals("0");
    }
}
