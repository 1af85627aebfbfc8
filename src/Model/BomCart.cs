/*
 * BOM release cart holding the selected materials and quantities, with the release address,
 * delivery method, PO override and release number.
 */
using System.Collections.Generic;

namespace Mellavio.Model
{
    public class BomCart
    {
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<BomCartItem> Items { get; set; } = new List<BomCartItem>();

        public ReleaseAddress ReleaseAddress { get; set; }

        public string DeliveryMethod { get; set; }

        public string POoverride { get; set; }

        public string ReleaseNo { get; set; }
    }
}
