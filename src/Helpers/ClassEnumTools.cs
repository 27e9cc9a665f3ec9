namespace Helpers;

public static class ClassEnumTools
{
    /// <summary>
    /// The enum member of that name; an unknown name throws.
    /// </summary>
    public static T ToEnum<T>(string name, bool ignoreCase) where T : struct, Enum => Enum.Parse<T>(name, ignoreCase);
}
