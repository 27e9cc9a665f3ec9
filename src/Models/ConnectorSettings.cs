/*
 * Describes one connector of a block (name, orientation, position, caption, colour and connection
 * limits) and renders it as a tag through ClassTagBuilder.CreateFor.
 */
using Helpers;

namespace DorneVik.Models;

public record ConnectorSettings([property: TheAttribute]string? Name = null, [property: TheAttribute]string? Orientation = null
    , [property: TheAttribute]string? RelativePosition = null, [property: TheAttribute]int MaxInConnections = 0
    , [property: TheAttribute]int MaxOutConnections = 0, [property: TheAttribute]string? Caption = null,  [property: TheAttribute]string? Color = null) : IXmlable
{
    /// <summary>
    /// A connector is input or output only when its limit is positive, so the defaults of 0 make it
    /// neither.
    /// </summary>
    public bool IsInConnector => MaxInConnections > 0;
    public bool IsOutConnector => MaxOutConnections > 0;
    public string ToXml(TagRenderMode renderMode = TagRenderMode.StartTag) => ClassTagBuilder.CreateFor(this).ToString(renderMode);
}
