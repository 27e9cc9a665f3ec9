/*
 * Tests the two code generators and the two GPT function builders side by side: the Class-prefixed
 * one over ClassBlocksPalette and the older one over BlocksPalette get the same toolbox and must
 * give the same text. Several tests build a folder with WriteBlock or CopyShipped and load it as a
 * palette, so a single case is checked apart from the shipped toolbox.
 */
using DorneVik;
using DorneVik.Models;
using SherpaCoreBase.Models;
using static DorneVik.Tests.Palettes;

namespace DorneVik.Tests;

public class GeneratorTests
{
    [Fact]
    public void ConstantsFileIsTheCreatorsOutput()
    {
        // The three sections, joined as blocks, properties, connections, must equal the committed
        // text exactly, spacing and order included.
        string committed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Constants.cs.txt"));
        var creater = new ClassCsClassesCreater(Palette);
        var older = new CsClassesCreater(new BlocksPalette(Shipped));
        Assert.Equal(committed, creater.CreateBlocksClasses() + creater.CreatePropertiesClasses() + creater.CreateConnectionsClasses());
        Assert.Equal(committed, older.CreateBlocksClasses() + older.CreatePropertiesClasses() + older.CreateConnectionsClasses());
        Assert.Equal("TextUpper", BlocksConstants.Text_Blocks.Upper);
        // Reads the compiled constants: TextUpper through the Upper alias, and InOut as the only
        // field of PointConnector.Out.
        Assert.Equal(["InOut"], typeof(ConnectionsConstants.PointConnector.Out).GetFields().Select(f => f.Name));
    }

    [Fact]
    public void HasPropertyReadsTheCompiledConstants()
    {
        // HasProperty takes internal names, so TextUpper and TextJoin resolve though their classes
        // are named txt_Upper and txt_Join; an unknown block gives false.
        Assert.True(ClassCsClassesCreater.HasProperty("ReadFile", "Path"));
        Assert.False(ClassCsClassesCreater.HasProperty("ReadFile", "Text"));
        Assert.False(ClassCsClassesCreater.HasProperty("Missing", "Path"));
        Assert.True(CsClassesCreater.HasProperty("SaveFile", "Append"));
        Assert.False(CsClassesCreater.HasProperty("Start", "Path"));
        Assert.True(ClassCsClassesCreater.HasProperty("TextUpper", "Text"));
        Assert.True(CsClassesCreater.HasProperty("TextJoin", "Separator"));
    }

    [Fact]
    public void GroupSettingsCompareTheirBlocksByValue()
    {
        ToolboxItemSettings end = Palette["End"], start = Palette["Start"];
        ToolboxSettings Group(params ToolboxItemSettings[] blocks) => new("Key", "Basic",
            ToolboxItemSettingsDic: new(blocks.ToDictionary(b => b.InternalName!)));
        // Groups built from the same block are equal and Distinct keeps one; a different block
        // makes two.
        Assert.Single(new[] { Group(end), Group(end) }.Distinct());
        Assert.Equal(2, new[] { Group(end), Group(start) }.Distinct().Count());
    }

    [Fact]
    public void PropertyNamedLikeABlockAndConnectorOfNoDirection()
    {
        string folder = WriteBlock(NewFolder(), "Timer",
            """<core:Property Name="Timer" /><core:Property Name="Wait time" />""",
            """<core:ConnectorSettings Name="Out" MaxOutConnections="1" /><core:ConnectorSettings Name="Side" />""");
        string properties = new ClassCsClassesCreater(new ClassBlocksPalette(folder)).CreatePropertiesClasses();
        // A property named like its block gets a trailing '_', since C# forbids a member named
        // after its enclosing type; a space becomes '_'.
        Assert.Contains("public const string Timer_ = \"Timer\";", properties);
        Assert.Contains("public const string Wait_time = PropertiesConstants.Wait_time;", properties);
        // Side has neither maximum set, and the older generator rejects it as neither in nor out.
        var error = Assert.Throws<Exception>(() => new CsClassesCreater(new BlocksPalette(folder)).CreateConnectionsClasses());
        Assert.Equal("'Side' - is not 'in' and not 'out' connector.", error.Message);
    }

    [Fact]
    public void ConnectorsNamedInAndOutAreRenamed()
    {
        string folder = WriteBlock(NewFolder(), "Go", "",
            """<core:ConnectorSettings Name="In" MaxInConnections="1" /><core:ConnectorSettings Name="Out" MaxOutConnections="1" />""");
        foreach (string connections in new[] { new ClassCsClassesCreater(new ClassBlocksPalette(folder)).CreateConnectionsClasses(),
                     new CsClassesCreater(new BlocksPalette(folder)).CreateConnectionsClasses() })
        {
            // Connectors named In and Out would clash with the nested In and Out classes, so both
            // generators append '_', and In_ also joins the shared In table.
            Assert.Contains("public const string Out_ = \"Out\";", connections);
            Assert.Contains("public const string Out_ = Go.Out_;", connections);
            Assert.Contains("public const string In_ = \"In\";", connections);
            Assert.Contains("public const string In_ = ConnectionsConstants.In.In_;", connections);
            Assert.Contains("public const string In_ = Go.In_;", connections);
        }
    }

    /// <summary>
    /// Kept in sorted order because it is compared item by item with the sorted output; only
    /// required properties appear.
    /// </summary>
    private static readonly string[] ShippedFunctions =
    [
        "function BasicBlocks_ReadFile([String] $Path, [ref] $Result)",
        "function BasicBlocks_SaveFile([String] $Path, [String or Number] $Text, [String] $append)",
        "function IfTextContains([String] $Text, [String] $Pattern)",
        "function ReadConfig([String] $configPath, [ref] $Result)",
        "function TextBlocks_TextJoin([List] $Items, [ref] $Result)",
        "function TextBlocks_TextUpper([String] $Text, [ref] $Result)",
    ];

    [Fact]
    public void DescribesThePaletteAsGptFunctions()
    {
        var funcs = ClassGptFuncPaletteHelper.GetFuncs(Palette, (item, derived) => GptFunc.CreateFunFrom(item, derived)).ToList();
        Assert.Equal(ShippedFunctions, funcs.Select(f => f.ToText()).Order());
        // ReadConfig is the single derived function; it reports its base block, ReadFile, and its
        // first argument maps to that block's Path.
        var readConfig = funcs.Single(f => f.IsDerived);
        Assert.Equal("ReadFile", readConfig.InternalName);
        Assert.Equal("Path", readConfig.Arguments.First().PropertyName);

        var older = GptFuncPaletteHelper.GetFuncs(new BlocksPalette(Shipped), (item, derived) => GptFunc.CreateFunFrom(item, derived));
        Assert.Equal(ShippedFunctions, older.Select(f => f.ToText()).Order());
    }

    [Fact]
    public void OptionalArgumentsOnRequest()
    {
        // With includeOptional, Encoding joins the arguments before the [ref] Result.
        var func = GptFunc.CreateFunFrom(Palette["ReadFile"], null, includeOptional: true);
        Assert.Equal("function BasicBlocks_ReadFile([String] $Path, [String] $Encoding, [ref] $Result)", func.ToText());
    }

    [Fact]
    public void DerivedBlockMustNameItsBase()
    {
        string folder = CopyShipped("DerivedToolbox.xaml", "Derived.xaml");
        string file = Path.Combine(folder, "Derived.xaml");
        // With DerivedFrom removed from the copied derived block, both helpers throw, the newer
        // one naming DerivedFrom.
        File.WriteAllText(file, File.ReadAllText(file).Replace("DerivedFrom=\"ReadFile\"", ""));
        var error = Assert.Throws<Exception>(() => ClassGptFuncPaletteHelper.GetFuncs(new ClassBlocksPalette(folder), (item, derived) => GptFunc.CreateFunFrom(item, derived)));
        Assert.Contains("DerivedFrom", error.Message);
        Assert.Throws<Exception>(() => GptFuncPaletteHelper.GetFuncs(new BlocksPalette(folder), (item, derived) => GptFunc.CreateFunFrom(item, derived)));
    }

    [Fact]
    public void ArgumentRules()
    {
        var output = new Property(Name: "Result", CatalogName: "Output", Type: "String");
        Assert.Throws<Exception>(() => GptFuncArgument.CreateFrom(output));

        // ProtoName splits on |||: the first part, spaces turned to '_', names the argument, and
        // the second becomes a case-insensitive whole-value pattern, so WRITE passes and read only
        // fails; three parts throw.
        var patterned = GptFuncArgument.CreateFrom(new Property(Name: "Mode", CatalogName: "Optional", Type: "String", ProtoName: "file mode|||(read|write)"))!;
        Assert.Equal("file_mode", patterned.FuncArgName);
        Assert.Matches(patterned.FuncArgGptRx!, "WRITE");
        Assert.DoesNotMatch(patterned.FuncArgGptRx!, "read only");

        Assert.Throws<Exception>(() => GptFuncArgument.CreateFrom(new Property(Name: "M", ProtoName: "a|||b|||c")));
        // An unknown Type gives ArgumentException rather than the plain Exception of the other
        // rules.
        Assert.Throws<ArgumentException>(() => GptFuncArgument.CreateFrom(new Property(Name: "M", CatalogName: "Required", Type: "Unknown")));
        Assert.Equal(PropertyTypeEm.Variable, GptFuncArgument.CreateFrom(Palette["ReadFile"].Properties["Result"])!.Type);
        // A leading digit gets '_' before it, and the two-part ValueType becomes two type names
        // joined by 'or'.
        Assert.Equal("[Object or DataTable] $_1st",
            GptFuncArgument.CreateFrom(new Property(Name: "1st", CatalogName: "Required", ValueType: "Любой тип данных/Таблица данных"))!.ToText());
    }
}
