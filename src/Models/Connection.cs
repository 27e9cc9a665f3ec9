/*
 * Immutable record linking a source element and a sink element by ID and connector name, with
 * their arrow symbols and a z-order. ToXml renders the record through the tag builder created for
 * this instance.
 */
#region

using System;
using System.Xml.Serialization;
using Helpers;

#endregion

namespace DorneVik.Models
{
  public record Connection(
     [property: TagAttribute(null)] Guid SourceID,
     [property: TagAttribute(null)] Guid SinkID,
     [property: TagAttribute(null)] string SourceConnectorName,
     [property: TagAttribute(null)] string SinkConnectorName,
     [property: TagAttribute(null)] string SourceArrowSymbol,
     [property: TagAttribute(null)] string SinkArrowSymbol,
     [property: TagAttribute(null)] int zIndex
  ) : IXmlable
  {
    public string ToXml(TagRenderMode renderMode = TagRenderMode.Default)
    {
      return ClassTagBuilder.CreateFor(this).ToString(renderMode);
    }
  }
}
