/// <summary>
/// Its one check is true for a null or empty string, as string.IsNullOrEmpty is.
/// </summary>
public static class Utils {

    public static bool isNull(string s)
    {
        return string.IsNullOrEmpty(s);
    }
}
