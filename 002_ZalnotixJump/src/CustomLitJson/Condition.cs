/*
 * Declares an internal five-member enum, numbered 0 to 4 in declaration order.
 */
namespace CustomLitJson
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
