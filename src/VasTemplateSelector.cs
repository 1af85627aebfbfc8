/*
 * Chooses the row template for the item list from each VasListItem's Type, with one settable
 * template for each row kind.
 */
using System;
using Xamarin.Forms;

namespace Mellavio
{
    public class VasTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Default { get; set; }
        public DataTemplate DeleteButton { get; set; }
        public DataTemplate CartButton { get; set; }
        public DataTemplate LinkButton { get; set; }
        public DataTemplate QuantityField { get; set; }
        public DataTemplate Separator { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            VasListItem vasItem = item as VasListItem;

            // Each of the six row kinds maps to the property of the same name, and any other value
            // throws. A new row kind therefore needs both a template property and a case here.
            switch (vasItem.Type)
            {
                case ViewListItem.Default:
                    return Default;
                case ViewListItem.DeleteButton:
                    return DeleteButton;
                case ViewListItem.CartButton:
                    return CartButton;
                case ViewListItem.QuantityField:
                    return QuantityField;
                case ViewListItem.Separator:
                    return Separator;
                case ViewListItem.LinkButton:
                    return LinkButton;
                default:
                    throw new NotImplementedException("Data Template not Implemented");
            }
        }
    }
}
