/*
 * JSON record of a BOM release transaction for one item. It holds the customer (AN8), the PO and
 * optional PO override, the item numbers and PO line, the quantity, freight code, integer
 * requested date, ship-to number, contact, notes, user and release number.
 */
using Newtonsoft.Json;

namespace Mellavio.Model
{
    public class BomTransaction
    {
        [JsonProperty("AN8")]
        public int An8 { get; set; }

        [JsonProperty("customer_po")]
        public string CustomerPo { get; set; }

        [JsonProperty("po_override")]
        public string POOverride { get; set; }

        [JsonProperty("mellavio_item_no")]
        public string MellavioItemNo { get; set; }

        [JsonProperty("po_line_no")]
        public string PoLineNo { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        [JsonProperty("customer_item_no")]
        public string CustomerItemNo { get; set; }

        [JsonProperty("freight_code")]
        public string FreightCode { get; set; }

        [JsonProperty("requested_date")]
        public int RequestedDate { get; set; }

        [JsonProperty("shipto")]
        public int ShipTo { get; set; }

        /// <summary>
        /// Contact and Notes serialize under the keys DEL1 and DEL2, so renaming these properties
        /// leaves the JSON keys unchanged.
        /// </summary>
        [JsonProperty("DEL1")]
        public string Contact { get; set; }

        [JsonProperty("DEL2")]
        public string Notes { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("release_no")]
        public string ReleaseNo { get; set; }
    }
}
