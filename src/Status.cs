/*
 * Defines the status filters, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum Status
    {
        All,
        Late,
        Schedule,
        Shipped,
        Credits
    }
}
