namespace Helpers;

/// <summary>
/// Helpers for a value wrapped in double quotes at both ends.
/// </summary>
public static class Text
{
    public static bool IsWrapedByQuotes(this string text) => text.Length >= 2 && text[0] == '"' && text[^1] == '"';

    public static string UnwrapQuotes(this string text) => text.IsWrapedByQuotes() ? text[1..^1] : text;

    public static string WrapWithQuotes(this string text) => $"\"{text}\"";
}
