#region

using System;
using System.Xml.Serialization;
using Helpers;

#endregion

namespace DorneVik.Models
{
  /// <summary>
  /// Each positional member carries TagAttribute; ToXml builds the tag from this record through
  /// ClassTagBuilder and passes the render mode through unchanged.
  /// </summary>
  public record Connection(
     [TagAttribute(null)] Guid SourceID,
     [TagAttribute(null)] Guid SinkID,
     [TagAttribute(null)] string SourceConnectorName,
     [TagAttribute(null)] string SinkConnectorName,
     [TagAttribute(null)] string SourceArrowSymbol,
     [TagAttribute(null)] string SinkArrowSymbol,
     [TagAttribute(null)] int zIndex
  ) : IXmlable
  {
    public string ToXml(TagRenderMode renderMode = TagRenderMode.Default)
    {
      var instance = ClassTagBuilder.CreateFor(this);
      return instance.ToString(renderMode);
    }
  }
}
