using System.Security;

namespace Helpers;

public static class XmlHelper
{
    /// <summary>
    /// The text with its XML special characters escaped.
    /// </summary>
    public static string ToXmlString(this string text) => SecurityElement.Escape(text);
}
