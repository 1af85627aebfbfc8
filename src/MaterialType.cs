/*
 * Defines the material categories, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum MaterialType
    {
        Unknown,
        Gear,
        Lighting,
        Misc,
        All
    }
}
