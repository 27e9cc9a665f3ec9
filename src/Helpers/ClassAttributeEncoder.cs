using System.Web;

namespace Helpers;

/// <summary>
/// The default encoding of an XML attribute value: &amp; &lt; &gt; and quotes are escaped, line
/// breaks stay.
/// </summary>
public class ClassAttributeEncoder
{
    public virtual string? Encode(string? value)
        => value?.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
}

/// <summary>
/// Writes the value verbatim.
/// </summary>
public class ClassNoEncoder : ClassAttributeEncoder
{
    public static readonly ClassNoEncoder Instance = new();

    public override string? Encode(string? value) => value;
}

/// <summary>
/// The default encoding, with XAML's "{}" escape before a value that starts with '{'.
/// </summary>
public class ClassXamlPropertyEncoder : ClassAttributeEncoder
{
    public override string? Encode(string? value)
        => base.Encode(value?.StartsWith('{') == true ? "{}" + value : value);
}

/// <summary>
/// Code goes into an attribute whose tag is then written as HTML-encoded content, so the value is
/// escaped for the attribute (line breaks and tabs as references) and once more for that content.
/// </summary>
public class ClassCodeEncoder : ClassAttributeEncoder
{
    public static readonly ClassCodeEncoder Instance = new();

    public override string? Encode(string? value)
        => HttpUtility.HtmlEncode(base.Encode(value)?.Replace("\r", "&#xD;").Replace("\n", "&#xA;").Replace("\t", "&#x9;"));
}
