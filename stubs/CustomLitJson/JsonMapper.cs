// Stand-in for the game's LitJson JsonMapper: hands mapping on to the LitJson package's JsonMapper.
namespace CustomLitJson
{
    public static class JsonMapper
    {
        public static string ToJson(object obj)
        {
            return LitJson.JsonMapper.ToJson(obj);
        }

        public static T ToObject<T>(string json)
        {
            return LitJson.JsonMapper.ToObject<T>(json);
        }
    }
}
