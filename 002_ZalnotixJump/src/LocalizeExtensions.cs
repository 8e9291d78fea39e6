/// <summary>
/// Extension methods that let a key string call the Localizer lookups directly, as in
/// "Play".Localize(). Each overload passes its arguments unchanged to the matching Localizer
/// method.
/// </summary>
public static class LocalizeExtensions
{
    public static string Localize(this string str)
    {
        return Localizer.Localize(str);
    }
    public static string Localize(this string str, string oldVal, string newVal)
    {
        return Localizer.Localize(str, oldVal, newVal);
    }
    public static string Localize(this string str, string[] oldVals, string[] newVals)
    {
        return Localizer.Localize(str, oldVals, newVals);
    }
    public static string LocalizeFormatted(this string str, params string[] @params)
    {
        return Localizer.LocalizeFormatted(str, @params);
    }
}
