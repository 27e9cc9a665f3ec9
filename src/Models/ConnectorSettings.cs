using Helpers;

namespace DorneVik.Models;

public record ConnectorSettings([TheAttribute]string? Name = null, [TheAttribute]string? Orientation = null
    , [TheAttribute]string? RelativePosition = null, [TheAttribute]int MaxInConnections = 0
    , [TheAttribute]int MaxOutConnections = 0, [TheAttribute]string? Caption = null,  [TheAttribute]string? Color = null) : IXmlable
{
    /// <summary>
    /// A connector serves a direction only when its limit is above zero; the default 0 means
    /// neither.
    /// </summary>
    public bool IsInConnector => MaxInConnections > 0;
    public bool IsOutConnector => MaxOutConnections > 0;
    public string ToXml(TagRenderMode renderMode = TagRenderMode.StartTag) => ClassTagBuilder.CreateFor(this).ToString(renderMode);
}
