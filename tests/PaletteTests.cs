/*
 * Tests the blocks palette loaded from the Toolbox folder beside the test binary through the
 * shared ClassBlocksPalette, and checks that the older BlocksPalette loads the same blocks.
 * Palette file names can carry options in parentheses, a block prefix and useDisplayName, which
 * both loaders parse and reject when malformed. Other tests cover duplicate block names, an
 * upper-case extension and a missing folder. Each test that needs its own files copies or writes
 * them into a new temporary folder through the Palettes helpers, so the shipped folder is never
 * changed.
 */
using DorneVik;
using static DorneVik.Tests.Palettes;

namespace DorneVik.Tests;

public class PaletteTests
{
    /// <summary>
    /// Kept sorted because it is compared with the ordered keys.
    /// </summary>
    private static readonly string[] AllBlocks =
        ["Comment", "End", "IfContains", "PointConnector", "ReadConfig", "ReadFile", "SaveFile", "Start", "TextJoin", "TextUpper", "ThrowError"];

    [Fact]
    public void LoadsTheShippedPalette()
    {
        Assert.Equal(AllBlocks, Palette.AllKeys.Order());
        Assert.Equal(AllBlocks.Length, Palette.AllBlocks.Count());
        Assert.True(Palette.ContainsBlock("ReadFile"));
        Assert.False(Palette.ContainsBlock("Missing"));
        // The indexer throws for an unknown name, while ContainsBlock is the check that does not
        // throw.
        Assert.Throws<KeyNotFoundException>(() => Palette["Missing"]);

        var readFile = Palette["ReadFile"];
        Assert.Equal(120, readFile.Width);
        Assert.Equal("Текст", readFile.Properties["Path"].ValueType);
        // Connector keys keep the order they have in the file.
        Assert.Equal(["Input", "Next", "Error"], readFile.ConnectorsSettings.Keys);
        // Code comes back ready for embedding in a string: line breaks become \n and double quotes
        // become \", while apostrophes and the &amp; entity below stay as written.
        Assert.Equal("\\n<ReadFile Path=\\\"[Path]\\\" Encoding='[Encoding]'>\\n  <Result Variable=\\\"[Result]\\\" />\\n</ReadFile>\\n", readFile.Code);
        Assert.Equal("\\n<SaveFile Path=\\\"[Path]\\\" Text=\\\"[Text]\\\" Append=\\\"[Append]\\\" Separator='@&amp;' />\\n", Palette["SaveFile"].Code);

        Assert.Equal("ReadFile", Palette.GetByChatGPTFuncName("BasicBlocks_ReadFile")!.InternalName);
        Assert.Equal("Start", Palette.GetByChatGPTFuncName("Main_Start")!.InternalName);
        // Lookups need the toolbox prefix before the internal name, so the bare name finds
        // nothing.
        Assert.Null(Palette.GetByChatGPTFuncName("ReadFile"));
    }

    [Fact]
    public void CodeKeepsBackslashesAndTheLastQuote()
    {
        string file = Path.Combine(WriteBlock(NewFolder(), "Tab", "", ""), "Test.xaml");
        // Puts a literal backslash-t, a real tab and a quoted word into the block's empty code.
        File.WriteAllText(file, File.ReadAllText(file).Replace("<x:String />", "<x:String>a\\tb\t\"c\"</x:String>"));
        // The backslash is doubled, the tab becomes two spaces, every quote is escaped, including
        // the last one, and the text is wrapped in \n.
        Assert.Equal(@"\na\\tb  \""c\""\n", new ClassBlocksPalette(file)["Tab"].Code);
        Assert.Equal(@"\na\\tb  \""c\""\n", new BlocksPalette(Path.GetDirectoryName(file)!)["Tab"].Code);
    }

    [Fact]
    public void EachLookupIsAClone()
    {
        // Each indexer call returns a fresh clone, so edits to first never reach later lookups.
        var first = Palette["ReadFile"];
        first.DisplayName = "Changed";
        first.Properties["Path"].Value = "a.txt";
        // CreateClone copies the property objects too, so this change leaves first's "a.txt"
        // untouched.
        first.CreateClone().Properties["Path"].Value = "b.txt";
        Assert.Null(Palette["ReadFile"].DisplayName);
        Assert.Null(Palette["ReadFile"].Properties["Path"].Value);
        Assert.Equal("a.txt", first.Properties["Path"].Value);
    }

    [Fact]
    public void BlockFacts()
    {
        Assert.True(Palette["ReadFile"].IsSimpleBlock);
        Assert.False(Palette["IfContains"].IsSimpleBlock);
        Assert.True(Palette["ThrowError"].CanRaiseError);
        Assert.False(Palette["TextUpper"].CanRaiseError);
        Assert.Equal("Main_", Palette["Start"].ChatGPTPalettePrefix);
        Assert.Equal("BasicBlocks_", Palette["ReadFile"].ChatGPTPalettePrefix);
    }

    [Fact]
    public void MyBlocksTakesItsCaptionAndFileOptions()
    {
        // TextUpper comes from "Text(txt_,useDisplayName).xaml", so it takes its prefix and
        // useDisplayName from the file name.
        var upper = Palette["TextUpper"];
        Assert.Equal("Text Blocks", upper.ToolboxSettings!.Name);
        Assert.Equal("Text Blocks", upper.ToolboxSettings.Key);
        Assert.Equal("txt_", upper.blockPrefix);
        Assert.True(upper.useDisplayName);
        Assert.True(upper.ToolboxSettings.useDisplayName);
        Assert.Equal("Upper", upper.DisplayName);
        // The function name joins the toolbox prefix to the internal name.
        Assert.Equal("TextBlocks_TextUpper", upper.ChatGPTFuncName);
        // A file name without options gives an empty prefix.
        Assert.Equal("", Palette["ReadFile"].blockPrefix);
    }

    [Fact]
    public void OlderPaletteLoadsTheSameBlocks()
    {
        // The older loader must give every block the same XML, toolbox settings and prefix.
        var older = new BlocksPalette(Shipped);
        Assert.Equal(AllBlocks, older.AllKeys.Order());
        foreach (string key in AllBlocks)
        {
            Assert.Equal(Palette[key].ToXml(), older[key].ToXml());
            Assert.Equal(Palette[key].ToolboxSettings, older[key].ToolboxSettings);
            Assert.Equal(Palette[key].blockPrefix, older[key].blockPrefix);
        }
        Assert.Equal("TextUpper", older.GetByChatGPTFuncName("TextBlocks_TextUpper").InternalName);
    }

    [Fact]
    public void MainOnlyLoadsMainToolbox()
    {
        string[] main = ["End", "PointConnector", "Start"];
        // With the second argument true, a folder yields only the three blocks of the main
        // toolbox.
        Assert.Equal(main, new ClassBlocksPalette(Shipped, true).AllKeys.Order());
        Assert.Equal(main, new BlocksPalette(Shipped, true).AllKeys.Order());
    }

    [Fact]
    public void OneFileInsteadOfAFolder()
    {
        // A file path loads that one file's blocks, and its name options still apply.
        string file = Path.Combine(Shipped, "Text(txt_,useDisplayName).xaml");
        // The main-only filter applies to folders only.
        Assert.Equal(["TextJoin", "TextUpper"], new ClassBlocksPalette(file, true).AllKeys.Order());
        Assert.Equal("txt_", new ClassBlocksPalette(file)["TextJoin"].blockPrefix);

        string upperCase = Path.Combine(CopyShipped("DerivedToolbox.xaml", "Derived.XAML"), "Derived.XAML");
        // An upper-case .XAML file throws ArgumentException, and a missing folder throws
        // DirectoryNotFoundException.
        Assert.Throws<ArgumentException>(() => new ClassBlocksPalette(upperCase).AllKeys);
        Assert.Throws<DirectoryNotFoundException>(() => new ClassBlocksPalette(Path.Combine(Shipped, "Missing")).AllKeys);
    }

    [Theory]
    [InlineData("T.xaml", "", false)]
    [InlineData("T(ab_1).xaml", "ab_1", false)]
    [InlineData("T(UseDisplayName).xaml", "", true)]
    [InlineData("T( ab , useDisplayName ).xaml", "ab", true)]
    [InlineData("(ab).xaml", "", false)]
    public void FileNameOptions(string fileName, string prefix, bool useDisplayName)
    {
        // Each case copies a file holding ReadConfig under the given name. The option name is
        // matched regardless of case, spaces around options are trimmed, and a name with nothing
        // before the parentheses yields no options.
        string folder = CopyShipped("DerivedToolbox.xaml", fileName);
        foreach (var block in new[] { new ClassBlocksPalette(folder)["ReadConfig"], new BlocksPalette(folder)["ReadConfig"] })
        {
            Assert.Equal(prefix, block.blockPrefix);
            Assert.Equal(useDisplayName, block.useDisplayName);
        }
    }

    [Theory]
    [InlineData("T(1ab).xaml", "Incorrect file-parameter '1ab'")]
    [InlineData("T(ab-c,useDisplayName).xaml", "Incorrect first file-parameter 'ab-c'")]
    [InlineData("T(ab,other).xaml", "Unknow second file-parameter 'other'")]
    [InlineData("T().xaml", "Incorrect file-parameters ''")]
    [InlineData("T(a,b,c).xaml", "Incorrect file-parameters 'a,b,c'")]
    public void WrongFileNameOptionsThrow(string fileName, string message)
    {
        // Rejected options: a prefix starting with a digit or holding a hyphen, an unknown second
        // option, empty parentheses, and more than two options.
        string folder = CopyShipped("DerivedToolbox.xaml", fileName);
        Assert.StartsWith(message, Assert.Throws<Exception>(() => new ClassBlocksPalette(folder).AllKeys).Message);
        Assert.StartsWith(message, Assert.Throws<Exception>(() => new BlocksPalette(folder).AllKeys).Message);
    }

    [Fact]
    public void DuplicateInternalNameThrows()
    {
        // The same file under two names gives each block twice, which throws ArgumentException.
        string folder = CopyShipped("DerivedToolbox.xaml", "A.xaml", "B.xaml");
        Assert.Throws<ArgumentException>(() => new ClassBlocksPalette(folder).AllKeys);
        Assert.Throws<ArgumentException>(() => new BlocksPalette(folder).AllKeys);
    }
}
