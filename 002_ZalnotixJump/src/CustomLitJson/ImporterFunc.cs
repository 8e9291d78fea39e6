/*
 * Delegate shapes that map one input to one result, in untyped and generic form.
 */
namespace CustomLitJson
{
    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
