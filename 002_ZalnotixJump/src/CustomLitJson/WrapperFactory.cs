/*
 * A parameterless delegate that returns an IJsonWrapper.
 */
using LitJson;

namespace CustomLitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
