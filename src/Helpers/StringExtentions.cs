using System.Net;
using System.Security;
using System.Text.RegularExpressions;

namespace Helpers;

public static class StringExtentions
{
    /// <summary>
    /// A C# identifier from a name: letters, digits and '_' stay, any other character becomes '_',
    /// and a leading digit gets '_' before it.
    /// </summary>
    public static string toCsName(this string name)
    {
        string csName = Regex.Replace(name, @"[^\p{L}\p{Nd}_]", "_");
        return Regex.IsMatch(csName, @"^\p{Nd}") ? "_" + csName : csName;
    }

    /// <summary>
    /// The plain text of the secure string.
    /// </summary>
    public static string toString(this SecureString secureString) => new NetworkCredential(string.Empty, secureString).Password;
}
