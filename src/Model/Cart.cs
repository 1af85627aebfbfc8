/*
 * VAS release cart with its item lines, plus BomCartItem for BOM carts. A cart records where and
 * when to deliver, the contact, notes, delivery method, release number, an optional override
 * address, and the chosen items, each with a quantity and VAS type.
 */
using System;
using System.Collections.Generic;

namespace Mellavio.Model
{
    public class Cart
    {
        /// <summary>
        /// Shipto # and address
        /// </summary>
        public DeliverOption DeliveredTo { get; set; }

        public DateTime? DeliverOn { get; set; }

        public string Contact { get; set; }

        public string Notes { get; set; }

        public string DeliveryMethod { get; set; }

        public string ReleaseNo { get; set; }

        /// <summary>
        /// When Address Override is checked, use the following address information
        /// </summary>
        public bool AddressOverrideFlag { get; set; }

        public string MailingName { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<CartItem> Items { get; set; } = new List<CartItem>();
    }

    public class CartItem
    {
        public VasItem Item { get; set; }

        /// <summary>
        /// Quantity chosen for this cart line, separate from the VasItem's own quantity fields.
        /// </summary>
        public int Quantity { get; set; }

        public VasType Type { get; set; }
    }

    public class BomCartItem
    {
        public BomMaterial Material { get; set; }

        public int Quantity { get; set; }
    }
}
