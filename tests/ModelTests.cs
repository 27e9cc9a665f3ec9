/*
 * Tests for the model types: how DiagramProperty turns a value into a stored type name and text,
 * its type-name tables and XML, InvokeCodeJson, the SherpaProject tree of folders, files and links
 * with its JSON, and log messages and process arguments. Text, list, table, dictionary and most
 * object values are stored as base64 BinaryFormatter payloads. Deserialized turns those back into
 * objects so the tests can compare them, and SerializerTests reuses it. Numbers, money and dates
 * are checked under the de-DE culture to show that the stored text does not follow the current
 * culture.
 */
using System.Collections;
using System.Data;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using DorneVik.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorneVik.Tests;

public class ModelTests
{
    /// <summary>
    /// Builds a property named "v" and passes a TypeInfo only when a type is given, so otherwise
    /// the type comes from the value. Every call also asserts that a new property's Value equals
    /// its DefaultValue. The returned tuple lets the tests compare type and value in one
    /// Assert.Equal.
    /// </summary>
    private static (string Type, string Value) Stored(object? value, Type? type = null)
    {
        var property = DiagramProperty.Create("v", value, type is null ? null : new DiagramProperty.TypeInfo(type));
        Assert.Equal(property.Value, property.DefaultValue);
        return (property.Type, property.Value);
    }

    /// <summary>
    /// Internal so SerializerTests can read its output too; decodes base64 and reads the bytes back
    /// with BinaryFormatter.
    /// </summary>
    internal static object Deserialized(string base64)
    {
#pragma warning disable SYSLIB0011
        return new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(base64)));
#pragma warning restore SYSLIB0011
    }

    [Fact]
    public void CreatesVariablesOfEveryKind()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes 1.5 as "1,5", so the expected "1.5" and "3.10" show the stored text ignores
        // the current culture; the finally restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(("Number", "5"), Stored((short)5));
            Assert.Equal(("Logical", "True"), Stored(true));
            Assert.Equal(("Number", "1.5"), Stored(1.5));
            Assert.Equal(("Number", "2.25"), Stored(2.25f));
            // Decimal maps to Money and keeps its scale, so 3.10m stays "3.10" rather than "3.1".
            Assert.Equal(("Money", "3.10"), Stored(3.10m));
            // 2024-01-02 03:04:05 becomes year.month.day with the hour unpadded: "2024.01.02
            // 3:04:05".
            Assert.Equal(("DateTime", "2024.01.02 3:04:05"), Stored(new DateTime(2024, 1, 2, 3, 4, 5)));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // A string given with an explicit TimeSpan type is kept as written under the type Object.
        Assert.Equal(("Object", "01:30:00"), Stored("01:30:00", typeof(TimeSpan)));

        var text = Stored("a \"b\"");
        Assert.Equal(("Text", "a \"b\""), (text.Type, Deserialized(text.Value)));
        // When the whole value is wrapped in quotes, the outer pair stays and each inner quote is
        // doubled: "a "b"" becomes "a ""b""".
        Assert.Equal("\"a \"\"b\"\"\"", Deserialized(Stored("\"a \"b\"\"").Value));

        var list = Stored(new List<int> { 1, 2 });
        Assert.Equal(("List", "1,2"), (list.Type, string.Join(",", (List<int>)Deserialized(list.Value))));
        var table = Stored(new Hashtable { ["k"] = 1 });
        Assert.Equal(("Hashtable", 1), (table.Type, ((Hashtable)Deserialized(table.Value))["k"]));
        var dictionary = Stored(new Dictionary<object, object> { ["k"] = "v" });
        Assert.Equal(("Dictionary", "v"), (dictionary.Type, ((Dictionary<object, object>)Deserialized(dictionary.Value))["k"]));
        var version = Stored(new Version(1, 2));
        // Version has no own type name and falls to Object, yet it is still stored serialized.
        Assert.Equal(("Object", new Version(1, 2)), (version.Type, Deserialized(version.Value)));

        var dataTable = new DataTable("T");
        dataTable.Columns.Add("A");
        dataTable.Rows.Add("x");
        var storedTable = Stored(dataTable);
        Assert.Equal(("DataTable", "x"), (storedTable.Type, ((DataTable)Deserialized(storedTable.Value)).Rows[0]["A"]));

        // A SecureString is stored as quoted plain text with inner quotes doubled: pa"ss becomes
        // "pa""ss".
        Assert.Equal(("SecureString", "\"pa\"\"ss\""), Stored(new NetworkCredential("", "pa\"ss").SecurePassword));
        // A password already wrapped in quotes gives the same text, so the outer quotes are not
        // added a second time.
        Assert.Equal(("SecureString", "\"pa\"\"ss\""), Stored(new NetworkCredential("", "\"pa\"ss\"").SecurePassword));
    }

    [Fact]
    public void NullValuesTakeTheTypesDefault()
    {
        // With a null value the type's default is used: int gives "0", string a serialized empty
        // string, object empty text, and DataTable an empty table named after the property.
        Assert.Equal(("Number", "0"), Stored(null, typeof(int)));
        Assert.Equal("", Deserialized(Stored(null, typeof(string)).Value));
        Assert.Equal(("Object", ""), Stored(null, typeof(object)));
        Assert.Equal("v", ((DataTable)Deserialized(Stored(null, typeof(DataTable)).Value)).TableName);
        // Null with no type leaves nothing to infer from and throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => Stored(null));
    }

    [Fact]
    public void WritesVariablesAndTypeNames()
    {
        var variable = DiagramProperty.Create("count", 3, isGlobal: true);
        // No Direction attribute appears here; after the with-copy sets Out, it is written last.
        Assert.Equal("<DiagramProperty Name=\"count\" Type=\"Number\" IsGlobal=\"True\" DefaultValue=\"3\" Value=\"3\" />", variable.ToXml());
        Assert.EndsWith(" Direction=\"Out\" />", (variable with { Direction = ParamDirectionEm.Out }).ToXml());

        // IList and List<string> both map to List, but ArrayList maps to Object.
        Assert.Equal(["Text", "Number", "Money", "List", "List", "Object", "Hashtable"],
            new[] { typeof(string), typeof(float), typeof(decimal), typeof(IList), typeof(List<string>), typeof(ArrayList), typeof(Hashtable) }
                .Select(t => DiagramProperty.Types.GetSherpaName(t)));
        // Unlike a null string property, the raw default for string is plain empty text, not a
        // serialized payload.
        Assert.Equal("", DiagramProperty.Types.GetDefaultValue(typeof(string)));
        var intType = new DiagramProperty.TypeInfo(typeof(int));
        // GetArgType gives each language's own spelling: int for C#, Integer for VB.
        Assert.Equal(("Number", "int", "Integer"), (intType.Name, intType.GetArgType(ExpressionLangEm.CSharp), intType.GetArgType(ExpressionLangEm.VB)));
        Assert.Equal("Guid", new DiagramProperty.TypeInfo(typeof(Guid), "Id").GetArgType(ExpressionLangEm.CS));
    }

    [Fact]
    public void BuildsInvokeCodeJson()
    {
        var json = new InvokeCodeJson { Code = "b = a" };
        json.Namespaces.Add("My.Space");
        json.AddVariable(ExpressionLangEm.CS, "$a", "a", "In", "int");
        json.AddVariable(ExpressionLangEm.VB, "$b", "b", "Out", "String");
        // An undefined language value such as 7 throws a plain Exception.
        Assert.Throws<Exception>(() => json.AddVariable((ExpressionLangEm)7, "$c", "c", "In", "int"));

        // Initialize runs twice, yet the namespace count below is still ten, so the second call
        // adds none. Serialize HTML-encodes its output, so quotes appear as &quot; and the text is
        // decoded before parsing.
        string serialized = json.Initialize().Initialize().Serialize();
        Assert.Contains("&quot;code&quot;:&quot;b = a&quot;", serialized);
        var parsed = JObject.Parse(HttpUtility.HtmlDecode(serialized));
        // Each variable's name key follows its language, csname for C# and vbname for VB, and
        // variables keep the order they were added in.
        Assert.Equal("""[{"csname":"a","psname":"$a","type":"int","dir":"In"},{"vbname":"b","psname":"$b","type":"String","dir":"Out"}]""",
            parsed["variables"]!.ToString(Formatting.None));
        Assert.Equal(10, parsed["namespaces"]!.Count());
        // The namespace added by hand keeps first place, and the defaults follow, starting with
        // System.
        Assert.Equal(["My.Space", "System"], parsed["namespaces"]!.Take(2).Select(n => (string)n!));
    }

    [Fact]
    public void BuildsTheProjectTree()
    {
        var project = new SherpaProject();
        var docs = new SherpaFolder("docs");
        Assert.True(project.AddUniqueFolder(new SherpaFolder("src")));
        Assert.True(project.AddUniqueFolder(docs));
        // Duplicates are rejected by path or name alone: a second "docs" folder, a second
        // a.diagram with other flags, and a link differing only in Showing all return false.
        Assert.False(project.AddUniqueFolder(new SherpaFolder("docs")));
        Assert.True(project.AddUniqueFile(new SherpaFile("b.diagram", false, true)));
        Assert.True(project.AddUniqueFile(new SherpaFile("a.diagram", true, true)));
        Assert.False(project.AddUniqueFile(new SherpaFile("a.diagram", false, false)));
        Assert.True(project.AddUniqueLink(new SherpaLink("/z/link.diagram")));
        Assert.False(project.AddUniqueLink(new SherpaLink("/z/link.diagram", true)));
        docs.AddUniqueLink(new SherpaLink("/y/doc.diagram", true));
        docs.AddUniqueFile(new SherpaFile("docs/c.diagram", false, false));

        // Folders come back ordered by path, although src was added before docs.
        Assert.Equal(["docs", "src"], project.Folders.Select(f => f.RelativePath));
        // FindAll covers the project's own links first and then those inside its folders.
        Assert.Equal(["/z/link.diagram", "/y/doc.diagram"], project.FindAll(_ => true).Select(l => l.AbsolutePath));
        Assert.Equal(["/y/doc.diagram"], project.FindAll(l => l.Showing).Select(l => l.AbsolutePath));
        var visited = new List<string>();
        project.VisitAllFilesAndLinks(f => visited.Add(f.RelativePath), l => visited.Add(l.AbsolutePath));
        // Visiting goes through the project's files in name order (a before b, though b was added
        // first), then its links, then each folder's files and links.
        Assert.Equal(["a.diagram", "b.diagram", "/z/link.diagram", "docs/c.diagram", "/y/doc.diagram"], visited);

        var json = JObject.Parse(JsonConvert.SerializeObject(project));
        // The JSON holds exactly these four properties, with Version written as "1.25".
        Assert.Equal(["Files", "Folders", "Links", "Version"], json.Properties().Select(p => p.Name).Order());
        Assert.Equal("docs/c.diagram", (string)json["Folders"]![0]!["Files"]![0]!["RelativePath"]!);
        Assert.Equal("1.25", (string)json["Version"]!);
    }

    [Fact]
    public void WritesLogMessagesAndProcessArguments()
    {
        // ToText joins level, step and text and adds the stage in parentheses; with an empty step
        // and stage None only the text is left.
        Assert.Equal("Warrning: Step: failed (Link)", new LogMessage(MsgLevelEm.Warrning, "Step", "failed", StageEm.Link).ToText());
        Assert.Equal("done", new LogMessage(MsgLevelEm.Info, "", "done", StageEm.None).ToText());
        // The Direction enum is serialized by its name "Out", not by its number.
        Assert.Equal("""{"Name":"a","Direction":"Out","Type":"String","Expression":"$x"}""",
            JsonConvert.SerializeObject(new ProcessArgument("a", ProcessArgumentDirectionEm.Out, "String", "$x")));
    }
}
