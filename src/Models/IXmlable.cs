using Helpers;

namespace DorneVik.Models
{
  /// <summary>
  /// The <see langword="interface"/> <see cref="IXmlable"/> specifies an <see langword="interface"/> a <see langword="class"/>
  /// that is able to be serialized to XML format or may already be formatted in XML should implement for use with <see cref="ISherpalogic"/>.
  /// </summary>
  public interface IXmlable
  {
    /// <summary>
    /// A value indicating whether tags should be rendered
    /// including tagname and XML key of the variable or
    /// just the Values of the tags.
    /// <para>Warning! Setting this to <see cref="TagRenderMode.NoTagnamesOrXmlKeys"/>
    /// may lead to undesireable behavior with most libraries used in Sherpa.</para>
    /// </summary>
    public string ToXml(TagRenderMode renderMode = TagRenderMode.TagnamesAndXmlKeysShown);
  }
}
