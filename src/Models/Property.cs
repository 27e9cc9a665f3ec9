/*
 * Describes one configurable block property, with its catalog, type, default and display metadata,
 * and renders it as a tag through ClassTagBuilder.
 */
using Helpers;

namespace DorneVik.Models;

public record Property([property: TheAttribute]string? Name = null,[property: TheAttribute]string? Tooltip = null,[property: TheAttribute]string? CatalogName = null, [property: TheAttribute]string? Type = null,
    [property: TheAttribute]string? DefaultValue = null, [property: TheAttribute]string? ValueType = null, [property: TheAttribute]string? Caption = null,
    [property: TheAttribute]string? ProtoName = null, [property: TheAttribute]bool? Visible = null, [property: TheAttribute]string? EnumVariants = null) : IXmlable
{
    /// <summary>
    /// Value is the one member with a public setter; the positional members are init-only.
    /// </summary>
    [TheAttribute]
    public string? Value { get; set; }

    public string ToXml(TagRenderMode renderMode = TagRenderMode.StartTag) => ClassTagBuilder.CreateFor(this).ToString(renderMode);
}
