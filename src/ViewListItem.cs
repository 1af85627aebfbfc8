/*
 * Defines the list item layouts, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum ViewListItem
    {
        Default,
        DeleteButton,
        CartButton,
        QuantityField,
        Separator,
        LinkButton
    }
}
