/*
 * Five internal LitJson conditions, numbered from zero in declaration order.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
