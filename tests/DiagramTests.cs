/*
 * Tests with xUnit how designer items are made from the shared Palette, how blocks write their XML
 * parts and how items are joined by connections. The nested Arranger subclasses
 * DesignerItem.ClassFriendToArranger to reach the inherited changeLeft and changeTop helpers,
 * which the creation test uses to move an item.
 */
using System.Web;
using System.Xml.Linq;
using DorneVik.Models;
using Helpers;
using static DorneVik.Tests.Palettes;

namespace DorneVik.Tests;

public class DiagramTests
{
    private class Arranger : DesignerItem.ClassFriendToArranger
    {
        /// <summary>
        /// Applies x + dx and y + dy through the inherited helpers; from Top 10, MoveBy(start, 20,
        /// 5) gives Left 20 and Top 15.
        /// </summary>
        public static void MoveBy(DesignerItem item, int dx, int dy)
        {
            changeLeft(item, x => x + dx);
            changeTop(item, y => y + dy);
        }
    }

    [Fact]
    public void CreatesItemsFromEveryBlock()
    {
        foreach (string key in Palette.AllKeys)
        {
            var item = DesignerItem.Create(Palette, key);
            Assert.Equal(key, item.Name);
            Assert.Equal(Palette[key].Width, item.Width);
            // Only End, ThrowError and IfContains are expected to lack a way to a next item.
            Assert.Equal(key is not ("End" or "ThrowError" or "IfContains"), item.CanHasNext);

            var xml = XElement.Parse(item.ToXml());
            Assert.Equal(item.ID_str, xml.Attribute("ID")!.Value);
            Assert.Equal("10", xml.Attribute("Top")!.Value);
            // Content carries escaped XML as text, so its value is parsed a second time.
            var content = XElement.Parse(xml.Element("Content")!.Value);
            Assert.Equal(key, content.Attribute("InternalName")!.Value);
        }

        var id = Guid.NewGuid();
        var start = DesignerItem.Create(Palette, "Start", id);
        Arranger.MoveBy(start, 20, 5);
        Assert.Equal((id, 20, 15, 80), (start.ID, start.Left, start.Top, start.Right));
        var clone = start.CreateCloneWithNewId(Guid.Empty);
        // The clone keeps Left and Content but takes the given id, even Guid.Empty; its Bottom of
        // 75 is 60 below the moved Top of 15.
        Assert.Equal((Guid.Empty, 20, 75, start.Content), (clone.ID, clone.Left, clone.Bottom, clone.Content));
        Assert.NotEqual(Guid.Empty, DesignerItem.CreateBlank().ID);
    }

    [Fact]
    public void ContentTagGivesBackTheCode()
    {
        // The code mixes quotes, tabs, line breaks, markup and an already-escaped entity, to prove
        // it comes back unchanged after one HTML decode and one XML parse.
        var odd = Palette["ReadFile"] with { Code = "a\r\n\t\"b\" & <c> 'd' &amp;" };
        odd.DisplayName = "{Binding}";
        foreach (var block in Palette.AllBlocks.Append(odd))
        {
            var root = XDocument.Parse(HttpUtility.HtmlDecode(block.ToContentTag())).Root!;
            Assert.Equal(block.Code, root.Attribute("Code")!.Value);
            Assert.Equal(block.InternalName, root.Attribute("InternalName")!.Value);
        }
        var oddRoot = XDocument.Parse(HttpUtility.HtmlDecode(odd.ToContentTag())).Root!;
        Assert.Equal("{}{Binding}", oddRoot.Attribute("DisplayName")!.Value);
        Assert.Equal(3, oddRoot.Descendants().Count(e => e.Name.LocalName == "Property"));
    }

    [Fact]
    public void WritesBlockParts()
    {
        var path = Palette["ReadFile"].Properties["Path"];
        Assert.Equal("<Property Name=\"Path\" Tooltip=\"The file to read.\" CatalogName=\"Required\" Type=\"String\" ValueType=\"Текст\" />", path.ToXml());
        path.Value = "a<b>\"c\"";
        // StartEndTag forces a closing tag although the property has no inner markup, and the
        // value's markup and quotes become entities.
        Assert.EndsWith(" Value=\"a&lt;b&gt;&quot;c&quot;\"></Property>", path.ToXml(TagRenderMode.StartEndTag));
        Assert.Equal("<ConnectorSettings Name=\"Next\" Orientation=\"Bottom\" MaxInConnections=\"0\" MaxOutConnections=\"1\" />",
            Palette["ReadFile"].ConnectorsSettings["Next"].ToXml());
        var tag = XElement.Parse(Palette["TextUpper"].ToXml());
        Assert.Equal(("Upper", "True", "0"), (tag.Attribute("DisplayName")!.Value, tag.Attribute("IsCollapsedBlock")!.Value, tag.Attribute("Version")!.Value.Length.ToString()));
        Assert.Null(XElement.Parse(Palette["ReadFile"].ToXml()).Attribute("DisplayName"));
    }

    [Fact]
    public void ConnectsItems()
    {
        var read = DesignerItem.Create(Palette, "ReadFile");
        var end = DesignerItem.Create(Palette, "End");
        var point = DesignerItem.Create(Palette, "PointConnector");

        var connection = read.To(end, "Error", "Input");
        Assert.Equal(new Connection(read.ID, end.ID, "Error", "Input", "None", "Arrow", 0) { zIndex = 1 }, connection);
        var xml = XElement.Parse(connection.ToXml());
        Assert.Equal(("Connection", end.ID.ToString(), "1"), (xml.Name.LocalName, xml.Attribute("SinkID")!.Value, xml.Attribute("zIndex")!.Value));

        // A point connector's own side becomes InOut whatever name is passed; given only an id,
        // the other side keeps the name passed, even Anything; blank items get Next and Input
        // instead of x and y.
        Assert.Equal(("Next", "InOut"), Names(read.To(point, "Next", "Input")));
        Assert.Equal(("InOut", "Input"), Names(point.To(end, "Next", "Input")));
        Assert.Equal(("InOut", "Anything"), Names(point.To(end.ID, "Next", "Anything")));
        Assert.Equal(("Next", "Input"), Names(DesignerItem.CreateBlank().To(DesignerItem.CreateBlank(), "x", "y")));
        Assert.Equal(("Yes", "Input"), Names(end.From(read.ID, "Yes", "Input")));
        Assert.Equal(("Next", "InOut"), Names(point.From(read.ID, "Next", "Input")));
        Assert.Equal((point.ID, end.ID), (point.To(end.ID, "", "").SourceID, end.From(point.ID, "", "Input").SinkID));

        // An in connector asked for as the source side, or an out connector as the sink side,
        // throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => read.To(end, "Input", "Input"));
        Assert.Throws<InvalidOperationException>(() => end.From(read.ID, "Next", "Next"));
    }

    private static (string, string) Names(Connection c) => (c.SourceConnectorName, c.SinkConnectorName);
}
