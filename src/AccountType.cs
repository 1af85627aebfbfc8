/*
 * Defines the account kinds, numbered from zero in declaration order.
 */
namespace Mellavio
{
    public enum AccountType
    {
        Parent,
        Child,
        Associate
    }
}
