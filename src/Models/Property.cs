using Helpers;

namespace DorneVik.Models;

public record Property([TheAttribute]string? Name = null,[TheAttribute]string? Tooltip = null,[TheAttribute]string? CatalogName = null, [TheAttribute]string? Type = null,
    [TheAttribute]string? DefaultValue = null, [TheAttribute]string? ValueType = null, [TheAttribute]string? Caption = null,
    [TheAttribute]string? ProtoName = null, [TheAttribute]bool? Visible = null, [TheAttribute]string? EnumVariants = null) : IXmlable
{
    /// <summary>
    /// Unlike the positional members, Value can change after construction and is still written out
    /// as an XML attribute.
    /// </summary>
    [TheAttribute]
    public string? Value { get; set; }

    public string ToXml(TagRenderMode renderMode = TagRenderMode.StartTag) => ClassTagBuilder.CreateFor(this).ToString(renderMode);
}
