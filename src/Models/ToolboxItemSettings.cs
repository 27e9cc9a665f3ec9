/*
 * Represents one toolbox item as a record whose values, plus a few settable members, serialize to
 * an XAML-like XML element. ToXml builds the root element through ClassTagBuilder, adds the
 * namespace declarations from NamespacesDic, and nests the XML of each property and connector
 * setting inside wrapper elements. ToContentTag runs ToXml on a copy whose Code is swapped for a
 * placeholder, HTML-encodes the result, then inserts the separately encoded code. Several members
 * read Properties, ConnectorsSettings or ToolboxSettings without null checks, so those must be set
 * before they are used.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Helpers;

namespace DorneVik.Models
{
    /// <summary>
    /// The property: target attaches each TheAttribute to the generated property rather than to the
    /// constructor parameter. The lower-case positional members blockPrefix and useDisplayName
    /// still become public init properties under those exact names.
    /// </summary>
    public record ToolboxItemSettings(ToolboxSettings? ToolboxSettings = null,
        [property: TheAttribute(includeInSerialization: true)]
        string? InternalName = null,
        [property: TheAttribute(includeInSerialization: true)]
        string? FriendlyName = null,
        [property: TheAttribute(includeInSerialization: true)]
        int Width = 0,
        [property: TheAttribute(includeInSerialization: true)]
        int Height = 0,
        [property: TheAttribute(includeInSerialization: true)]
        string? DerivedFrom = null,
        [property: TheAttribute(includeInSerialization: true)]
        string? ProtoName = null,
        string? PathToImage = null,
        string? ImageType = null,
        bool Proportional = true,
        [property: TheAttribute(includeInSerialization: true)]
        string? Version = null,
        string? PathToToolboxImage = null,
        bool? NoDelete = null,
        bool? Invisible = null,
        string? TextColor = null,
        string? UrlVideo = null,
        [property: TheAttribute(typeof(ClassCodeEncoder), true)]
        string? Code = null,
        string? PathStyle = null,
        string? PathStyle_DragThumb = null,
        string? Language = null,
        ReadOnlyDictionary<string,Property>? Properties = null,
        ReadOnlyDictionary<string,ConnectorSettings>? ConnectorsSettings = null,
        string blockPrefix = "",
        bool useDisplayName = false
        ) : IXmlable
    {
        static readonly IReadOnlyDictionary<string, string> ReplaceDic = new Dictionary<string, string>
        {
            ["[PathStyle]"] =
                "&lt;ToolboxItemSettings.PathStyle&gt;&lt;av:Style TargetType=\"av:Path\"&gt;&lt;av:Style.BasedOn&gt;&lt;av:Style TargetType=\"av:Path\"&gt;&lt;av:Style.Resources&gt;&lt;av:ResourceDictionary /&gt;&lt;/av:Style.Resources&gt;&lt;av:Setter Property=\"av:Shape.Fill\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#FFFFFFFF&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Stroke\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#FF41B1E1&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.StrokeThickness\"&gt;&lt;av:Setter.Value&gt;&lt;s:Double&gt;2&lt;/s:Double&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.StrokeLineJoin\"&gt;&lt;av:Setter.Value&gt;&lt;x:Static Member=\"av:PenLineJoin.Round\" /&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Stretch\"&gt;&lt;av:Setter.Value&gt;&lt;x:Static Member=\"av:Stretch.Fill\" /&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:UIElement.IsHitTestVisible\"&gt;&lt;av:Setter.Value&gt;&lt;s:Boolean&gt;False&lt;/s:Boolean&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:UIElement.SnapsToDevicePixels\"&gt;&lt;av:Setter.Value&gt;&lt;s:Boolean&gt;True&lt;/s:Boolean&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;/av:Style&gt;&lt;/av:Style.BasedOn&gt;&lt;av:Style.Resources&gt;&lt;av:ResourceDictionary /&gt;&lt;/av:Style.Resources&gt;&lt;av:Setter Property=\"av:Path.Data\"&gt;&lt;av:Setter.Value&gt;&lt;av:StreamGeometry&gt;M75,50C75,63.8071187457698 63.8071187457698,75 50,75 36.1928812542302,75 25,63.8071187457698 25,50 25,36.1928812542302 36.1928812542302,25 50,25 63.8071187457698,25 75,36.1928812542302 75,50z&lt;/av:StreamGeometry&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;/av:Style&gt;&lt;/ToolboxItemSettings.PathStyle&gt;",
            ["[PathStyle_DragThumb]"] =
                "&lt;ToolboxItemSettings.PathStyle_DragThumb&gt;&lt;av:Style TargetType=\"av:Path\"&gt;&lt;av:Style.BasedOn&gt;&lt;av:Style TargetType=\"av:Path\"&gt;&lt;av:Style.BasedOn&gt;&lt;av:Style TargetType=\"av:Path\"&gt;&lt;av:Style.Resources&gt;&lt;av:ResourceDictionary /&gt;&lt;/av:Style.Resources&gt;&lt;av:Setter Property=\"av:Shape.Fill\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#FFFFFFFF&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Stroke\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#FF41B1E1&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.StrokeThickness\"&gt;&lt;av:Setter.Value&gt;&lt;s:Double&gt;2&lt;/s:Double&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.StrokeLineJoin\"&gt;&lt;av:Setter.Value&gt;&lt;x:Static Member=\"av:PenLineJoin.Round\" /&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Stretch\"&gt;&lt;av:Setter.Value&gt;&lt;x:Static Member=\"av:Stretch.Fill\" /&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:UIElement.IsHitTestVisible\"&gt;&lt;av:Setter.Value&gt;&lt;s:Boolean&gt;False&lt;/s:Boolean&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:UIElement.SnapsToDevicePixels\"&gt;&lt;av:Setter.Value&gt;&lt;s:Boolean&gt;True&lt;/s:Boolean&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;/av:Style&gt;&lt;/av:Style.BasedOn&gt;&lt;av:Style.Resources&gt;&lt;av:ResourceDictionary /&gt;&lt;/av:Style.Resources&gt;&lt;av:Setter Property=\"av:Path.Data\"&gt;&lt;av:Setter.Value&gt;&lt;av:StreamGeometry&gt;M75,50C75,63.8071187457698 63.8071187457698,75 50,75 36.1928812542302,75 25,63.8071187457698 25,50 25,36.1928812542302 36.1928812542302,25 50,25 63.8071187457698,25 75,36.1928812542302 75,50z&lt;/av:StreamGeometry&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;/av:Style&gt;&lt;/av:Style.BasedOn&gt;&lt;av:Style.Resources&gt;&lt;av:ResourceDictionary /&gt;&lt;/av:Style.Resources&gt;&lt;av:Setter Property=\"av:UIElement.IsHitTestVisible\"&gt;&lt;av:Setter.Value&gt;&lt;s:Boolean&gt;True&lt;/s:Boolean&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Fill\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#00FFFFFF&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;av:Setter Property=\"av:Shape.Stroke\"&gt;&lt;av:Setter.Value&gt;&lt;av:SolidColorBrush&gt;#00FFFFFF&lt;/av:SolidColorBrush&gt;&lt;/av:Setter.Value&gt;&lt;/av:Setter&gt;&lt;/av:Style&gt;&lt;/ToolboxItemSettings.PathStyle_DragThumb&gt;",
        };
        /// <summary>
        /// Each key becomes an attribute name on the root element in ToXml: the default "xmlns"
        /// plus the av, s and x prefixes that element and attribute names in the markup depend on.
        /// </summary>
        static readonly IReadOnlyDictionary<string, string> NamespacesDic = new Dictionary<string, string>
        {
            ["xmlns"] = "clr-namespace:ToolboxDesigner.Core;assembly=DiagramDesigner",
            ["xmlns:av"] = "http://schemas.microsoft.com/winfx/2006/xaml/presentation",
            ["xmlns:s"] = "clr-namespace:System;assembly=mscorlib",
            ["xmlns:x"] = "http://schemas.microsoft.com/winfx/2006/xaml",
        };

        /// <summary>
        /// Hidden from debugger variable windows so that only the DisplayName property is shown
        /// there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string? _DisplayName = null;

        /// <summary>
        /// Starts as true, so a new item counts as collapsed unless IsCollapsedBlock is set to
        /// false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsCollapsedBlock = true;

        /// <summary>
        /// Stays null until ChatGPTFuncName is first read, then holds the cached name.
        /// </summary>
        string? _ChatGPTFuncName = null;

        [TheAttribute(typeof(ClassXamlPropertyEncoder))]
        public string? DisplayName
        {
            get => _DisplayName;
            set => _DisplayName = value;
        }

        [TheAttribute(includeInSerialization: true)]
        public bool IsCollapsedBlock
        {
            get => _IsCollapsedBlock;
            set => _IsCollapsedBlock = value;
        }

        /// <summary>
        /// All returns true on an empty sequence, so an item with no connectors counts as simple. A
        /// single key outside the five listed names, such as "Output", makes this false.
        /// ConnectorsSettings must not be null.
        /// </summary>
        public bool IsSimpleBlock => ConnectorsSettings.Keys.All(x => x is "Input" or "InputLeft" or "InOut" or "Next" or "Error");
        /// <summary>
        /// True only when a connector is keyed exactly "Error"; the comparison is case-sensitive.
        /// </summary>
        public bool CanRaiseError => ConnectorsSettings.Keys.Any(x => x is "Error");

        /// <summary>
        /// Computed once and cached. A copy made with a with expression copies the backing field,
        /// so once the name has been read, a copy with a different InternalName keeps the old name.
        /// For example, a ToolboxSettings Name of "My Tools" with an empty ProtoName and an
        /// InternalName of "Sum" gives "MyTools_Sum".
        /// </summary>
        public string? ChatGPTFuncName =>
            _ChatGPTFuncName ??= ChatGPTPalettePrefix + InternalName;

        /// <summary>
        /// A plain with copy would share both dictionaries with the original. Rebuilding them, and
        /// copying each value with an empty with expression, gives the clone its own value
        /// instances one level deep. Both dictionaries must be non-null.
        /// </summary>
        public ToolboxItemSettings CreateClone() => this with
        {
            Properties = new(Properties.ToDictionary(kv => kv.Key, kv => kv.Value with { })),
            ConnectorsSettings = new (ConnectorsSettings.ToDictionary(kv => kv.Key, kv => kv.Value with { })),
        };

        /// <summary>
        /// ProtoName wins unless it is null, empty or whitespace. Otherwise the Name is used with
        /// only space characters removed, so tabs would remain. ToolboxSettings must not be null.
        /// </summary>
        public string ChatGPTPalettePrefix =>
            (string.IsNullOrWhiteSpace(ToolboxSettings.ProtoName)
              ? ToolboxSettings.Name.Replace(" ", "")
              : ToolboxSettings.ProtoName) + "_";

        public string ToContentTag()
        {
            // The code is encoded separately so that it is not passed through HtmlEncode with the
            // rest of the XML.
            string? code = ClassCodeEncoder.Instance.Encode(Code);
            // The placeholder keeps the code out of the serialized markup. Any other value that
            // happens to contain "__code__" is also replaced in the final step.
            var clone = this with {Code = "__code__"};
            string codeLessXml = clone.ToXml();
            string codeLessEnc = System.Web.HttpUtility.HtmlEncode(codeLessXml);
            // HtmlEncode also escapes quotes, so quotes are turned back into plain characters.
            // Each line break becomes an escaped "&#xD;&#xA;", which survives one more decoding
            // pass as character references.
            return codeLessEnc
                    .Replace("&quot;", "\"")
                    .Replace(Environment.NewLine, "&amp;#xD;&amp;#xA;")
               .Replace("__code__", code!);
        }

    /// <summary>
    /// The namespaces, then the properties block, then the connectors block are appended to
    /// InnerHtml in that fixed order. Empty dictionaries still produce empty wrapper and collection
    /// elements.
    /// </summary>
    public string ToXml(TagRenderMode renderMode = TagRenderMode.Content)
    {
        // The root tag comes from the record itself through CreateFor, and the declarations and
        // nested blocks are then added to it.
        ClassTagBuilder builder = ClassTagBuilder.CreateFor(this);
        foreach (var kv in NamespacesDic)
        {
            // Namespace values are passed with ClassNoEncoder.Instance rather than the default
            // encoder used elsewhere.
            builder.AddAttribute(kv.Key, kv.Value, ClassNoEncoder.Instance);
        }

        {
            // The dotted element name follows XAML property-element syntax, placing the collection
            // under the Properties member of the root element.
            var wrp = new ClassTagBuilder("ToolboxItemSettings.Properties");
            {
                var tb = new ClassTagBuilder("PropertiesCollection");
                // Entries are written in the dictionary's enumeration order, and the keys
                // themselves are not written here. Each value renders as a full start/end tag.
                foreach (var kv in Properties)
                {
                    tb.InnerHtml += kv.Value.ToXml(TagRenderMode.StartEndTag);
                }

                wrp.InnerHtml += tb.ToString();
            }
            builder.InnerHtml += wrp.ToString();
        }
        {
            // Same layout as the properties block, with ConnectorsSettingsCollection holding each
            // connector setting's XML.
            var wrp = new ClassTagBuilder("ToolboxItemSettings.ConnectorsSettings");
            {
                var tb = new ClassTagBuilder("ConnectorsSettingsCollection");
                foreach (var kv in ConnectorsSettings)
                {
                    tb.InnerHtml += kv.Value.ToXml(TagRenderMode.StartEndTag);
                }
                wrp.InnerHtml += tb.ToString();
            }
            builder.InnerHtml += wrp.ToString();
        }

        // Only the root element's output depends on renderMode; the nested blocks were already
        // rendered as full tags.
        return builder.ToString(renderMode);
    }
    }
}
