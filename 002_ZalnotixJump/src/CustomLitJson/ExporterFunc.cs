/*
 * Delegate shapes for writing a value to a JsonWriter, in untyped and generic form.
 */
using LitJson;

namespace CustomLitJson
{
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
