/*
 * Defines the server targets, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum TargetServer
    {
        Production,
        Development,
        ProductionV2
    }
}
