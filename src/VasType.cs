/*
 * Defines the VAS item categories, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum VasType
    {
        Unknown,
        Delivered,
        NotDelivered,
        AtMellavio,
        AllItems,
        ReleaseCart,
        History
    }
}
