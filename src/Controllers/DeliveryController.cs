/*
 * Supplies the fixed set of delivery methods as key and display-name pairs through the static
 * Items list, which is built once and shared by every caller.
 */
using System.Collections.Generic;

namespace Mellavio.Controllers
{
    public class DeliveryController
    {
        public static List<DeliveryViewModel> Items { get; } = new List<DeliveryViewModel>
        {
            new DeliveryViewModel { Key = "OTK", Value = "Mellavio Truck" },
            new DeliveryViewModel { Key = "WCA", Value = "Pickup at Branch" },
            new DeliveryViewModel { Key = "COU", Value = "Courier Delivery" }
        };

        public DeliveryController()
        { }
    }

    public class DeliveryViewModel
    {
        /// <summary>
        /// Short code for the delivery method; Value holds the text shown for it.
        /// </summary>
        public string Key { set; get; }
        public string Value { set; get; }
    }
}
