namespace Helpers;

/// <summary>
/// How <see cref="ClassTagBuilder"/> writes its element. Every mode writes the whole element, and
/// an element without inner markup closes itself, except with <see cref="StartEndTag"/>, which
/// always writes the closing tag.
/// </summary>
public enum TagRenderMode
{
    Default,
    TagnamesAndXmlKeysShown,
    StartTag,
    StartEndTag,
    Content,
}
