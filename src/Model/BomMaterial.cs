/*
 * One bill-of-materials line for a job as sent by the server. It carries the cost code, the
 * customer PO and line, the customer and Mellavio item numbers, and the description. It also
 * carries quantity figures for the original, changed and total BOM, the amount released, the
 * percent used and the remaining amount.
 */
using Mellavio.Utility;
using Newtonsoft.Json;

namespace Mellavio.Model
{
    public class BomMaterial
    {
        [JsonProperty("cost_code")]
        public string CostCode { get; set; }

        [JsonProperty("customer_po")]
        public string CustomerPO { get; set; }

        [JsonProperty("po_line_no")]
        public string POLineNumber { get; set; }

        [JsonProperty("customer_item_no")]
        public string CustomerItemNumber { get; set; }

        [JsonProperty("customer_item_desc")]
        public string ItemDescription { get; set; }

        [JsonProperty("mellavio_item_no")]
        public string MellavioItemNumber { get; set; }

        [JsonProperty("original_bom_qty")]
        public int OriginalBomQuantity { get; set; }

        [JsonProperty("changed_bom_qty")]
        public int ChangedBomQuantity { get; set; }

        [JsonProperty("total_bom_qty")]
        public int TotalBomQuantity { get; set; }

        [JsonProperty("release_qty")]
        public int ReleaseQuantity { get; set; }

        /// <summary>
        /// Kept as the server's string; nothing in this class derives it from the quantity fields.
        /// </summary>
        [JsonProperty("percent_used")]
        public string PercentUsed { get; set; }

        [JsonProperty("remaining")]
        public int Remaining { get; set; }

        /// <summary>
        /// Search filter over the Mellavio item number, description and cost code. Customer item
        /// number and PO are not searched.
        /// </summary>
        public bool ContainsString(string text) => MellavioItemNumber.ContainsString(text) || ItemDescription.ContainsString(text) || CostCode.ContainsString(text);
    }
}
