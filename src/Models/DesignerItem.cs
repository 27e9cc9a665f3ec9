/*
 * Models a block placed on a designer canvas, with its position, size, id and palette settings,
 * and builds Connection values that join two items through named connectors. Create looks the
 * block up in the palette and uses reflection over ConnectionsConstants to learn whether it offers
 * a Next link. Left and Top change only through the nested ClassFriendToArranger. ToXml writes the
 * tagged properties, then the storage selectors and the content tag.
 */
using Helpers;
using DorneVik.Models;
using System;
using System.Linq;

namespace DorneVik.Models;

public class DesignerItem : IXmlable
{
    private const string StorageSelectors = "<StorageSelectors></StorageSelectors>";
    
    public static DesignerItem CreateBlank() => new() { ID = ClassMyGuid.NewGuid() };
    public static DesignerItem Create(in ClassBlocksPalette blocksPalette, in string blockName, in System.Guid? id = null)
    {
        var blockSettings = blocksPalette[blockName];
        var className = ClassCsClassesCreater.getClassName(in blockSettings);
        // Single throws unless exactly one nested type has the derived class name, so every
        // palette block needs one matching type.
        var nestedType = typeof(ConnectionsConstants).GetNestedTypes().Single(t => t.Name == className);
        bool hasNext = nestedType.GetFields().Any(c => c.Name == "Next");
        // A PointConnector may always take a Next link; new items start at Left 0, Top 10.
        return new() 
        { 
            ID = id ?? ClassMyGuid.NewGuid(),
            Width = blockSettings.Width,
            Height = blockSettings.Height,
            Left = 0,
            Top = 10,
            Content = blockSettings,
            CanHasNext = hasNext || blockSettings.InternalName == "PointConnector"
        };
    }

    public string Name => Content?.InternalName;
    [Tag]
    public int Left { get; private set; } = 0;
    [Tag]
    public int Top { get; private set; } = 0;
    [Tag]
    public int Width { get; init; } = 0;
    [Tag]
    public int Height { get; init; } = 0;
    [Tag]
    public int zIndex { get; } = 0;
    [Tag]
    public bool IsGroup { get; } = false;
    [Tag]
    public bool IsEnabled { get; } = true;
    [Tag]
    public bool IsPSVerified { get; init; } = true;
    [Tag]
    public Guid ParentID { get; } = Guid.Empty;
    [Tag]
    public Guid ID { get; init; }
    public string? ID_str => ID.ToString();
    [Tag]
    public string? Description { get; set; } = string.Empty;

    public int Right => Left + Width;
    public int Bottom => Top + Height;

    public ToolboxItemSettings? Content { get; init; } = null;
    public bool CanHasNext { get; init; } = true;
    protected DesignerItem() { }

    public string ToXml(TagRenderMode renderMode = TagRenderMode.StartTag)
    {
        var root = ClassTagBuilder.CreateFor(this);
        var contentTag = new ClassTagBuilder("Content") { InnerHtml = Content.ToContentTag() };

        // The empty StorageSelectors element is appended first, then the Content tag, after
        // whatever inner content CreateFor produced.
        root.InnerHtml += StorageSelectors;
        root.InnerHtml += contentTag.ToString(TagRenderMode.StartTag);
        return root.ToString(renderMode);
    }

    /// <summary>
    /// Copies layout, content and description; zIndex, IsGroup, IsEnabled, IsPSVerified and
    /// ParentID go back to their defaults.
    /// </summary>
    public DesignerItem CreateCloneWithNewId(in Guid id) => new()
    {
        ID = id,
        Width = Width,
        Height = Height,
        Left = Left,
        Top = Top,
        Content = Content,
        CanHasNext = CanHasNext,
        Description = Description
    };

    /// <summary>
    /// Maps both connector keys to their settings' Name values. Single throws if a key is missing
    /// or that connector lacks the needed direction. A PointConnector always uses the InOut key,
    /// and an item without Content falls back to Next or Input.
    /// </summary>
    public Connection To(in DesignerItem sinkItem, string outConnectorName, string inConnectorName)
    {
        if (Content?.InternalName == "PointConnector") outConnectorName = "InOut";
        if (sinkItem.Content?.InternalName == "PointConnector") inConnectorName = "InOut";
        var outConnectorValueName = Content is null ?
            "Next"
            : Content.ConnectorsSettings.Single(kv => kv.Key == outConnectorName && kv.Value.IsOutConnector).Value.Name;
        var inConnectorValueName = sinkItem.Content is null ?
            "Input"
            : sinkItem.Content.ConnectorsSettings.Single(kv => kv.Key == inConnectorName && kv.Value.IsInConnector).Value.Name;
        return fromTo(ID, sinkItem.ID, in outConnectorValueName, in inConnectorValueName);
    }
    /// <summary>
    /// Only the source side is resolved; inConnectorName is passed on unchanged.
    /// </summary>
    public Connection To(in Guid sinkItemId, string outConnectorName, string inConnectorName)
    {
        if (Content?.InternalName == "PointConnector") outConnectorName = "InOut";
        var outConnectorSettingsName = Content is null ?
            "Next"
            : Content.ConnectorsSettings.Single(kv => kv.Key == outConnectorName && kv.Value.IsOutConnector).Value.Name;
        return fromTo(ID, in sinkItemId, in outConnectorSettingsName, in inConnectorName);
    }
    /// <summary>
    /// Only this item's input connector is resolved; outConnectorName is used as given.
    /// </summary>
    public Connection From(in Guid sourceItemId, string outConnectorName, string inConnectorName)
    {
        if (Content?.InternalName == "PointConnector") inConnectorName = "InOut";
        var inConnectorValueName = Content is null ?
            "Input"
            : Content.ConnectorsSettings.Single(kv => kv.Key == inConnectorName && kv.Value.IsInConnector).Value.Name;
        return fromTo(in sourceItemId, ID, in outConnectorName, in inConnectorValueName);
    }

    /// <summary>
    /// Every connection gets the fixed values None, Arrow and 1.
    /// </summary>
    public static Connection fromTo(in Guid sourceItemId, in Guid sinkItemId, in string outConnectorName, in string inConnectorName) => new(
            sourceItemId, sinkItemId,
            outConnectorName, inConnectorName,
            "None",
            "Arrow", 1);



    /// <summary>
    /// Being nested lets derived arrangers use the private setters; newValueFunc gets the current
    /// value, so x =&gt; x + 20 moves Left 50 to 70.
    /// </summary>
    public class ClassFriendToArranger
    {
        protected static void changeLeft(in DesignerItem item, in Func<int, int> newValueFunc) => item.Left = newValueFunc(item.Left);
        protected static void changeTop(in DesignerItem item, in Func<int, int> newValueFunc) => item.Top = newValueFunc(item.Top);
    }
}
