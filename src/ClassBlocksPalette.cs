/*
 * Builds a lookup of toolbox block definitions, keyed by internal name, from one .xaml file or
 * from every top-level .xaml file in a folder. The dictionary is built lazily: the first member
 * that reads it runs Init, which parses each file with GetToolboxItemSettingsListFromXaml. That
 * parser reads each group element, the item elements under it, and each item's properties,
 * connectors and code. It stamps every item with a prefix and display-name flag that
 * GetFileParameters takes from the file name. With the default Lazy mode, an exception thrown by
 * Init is cached and rethrown on every later access.
 */
#nullable enable

using Helpers;
using Newtonsoft.Json;
using DorneVik.Models;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Xml.Linq;


namespace DorneVik
{
  public class ClassBlocksPalette
  {
    /// <summary>
    /// Holds the path as passed, which may be a single file rather than a folder.
    /// </summary>
    private readonly string ToolboxXamlFileOrFolder;
    /// <summary>
    /// Matters only for a folder: the only file read is the one named maintoolbox, compared
    /// case-insensitively.
    /// </summary>
    private readonly bool IsMainOnly = false;
    /// <summary>
    /// Treats the path as a file only if such a file exists; anything else goes to
    /// Directory.GetFiles, which throws if the folder is missing.
    /// </summary>
    private ReadOnlyDictionary<string, ToolboxItemSettings> Init(in string toolboxXamlFileOrFolder)
    {
      List<ToolboxItemSettings> toolboxItemSettingsList = new List<ToolboxItemSettings>();
      IEnumerable<string> toolboxFiles;

      if (File.Exists(toolboxXamlFileOrFolder))
      {
        // CompareTo is case-sensitive, so a file ending in ".XAML" is rejected here.
        if (Path.GetExtension(toolboxXamlFileOrFolder).CompareTo(".xaml") != 0)
        {
          throw new ArgumentException($"Expected .xaml file for the '{toolboxXamlFileOrFolder}'.");
        }
        toolboxFiles = [toolboxXamlFileOrFolder]; // Its one file name.
      }
      else
      {
        toolboxFiles = Directory.GetFiles(toolboxXamlFileOrFolder, "*.xaml", System.IO.SearchOption.TopDirectoryOnly).AsEnumerable();
        if (IsMainOnly)
        {
          toolboxFiles = toolboxFiles.Where(f => Path.GetFileNameWithoutExtension(f).ToLower() == "maintoolbox");
        }
      }

      foreach (string toolboxFile in toolboxFiles) // Folder with .xaml files.
      {
        var toolboxItemSettings = GetToolboxItemSettingsListFromXaml(in toolboxFile);
        toolboxItemSettingsList.AddRange(toolboxItemSettings);
      }

      // Internal names must be unique across all files read, because ToDictionary throws on a
      // repeated key.
      return new(toolboxItemSettingsList.ToDictionary(x => x.InternalName));
    }

    /// <summary>
    /// The null! only satisfies the compiler; the constructor always assigns the real Lazy.
    /// </summary>
    private readonly Lazy<ReadOnlyDictionary<string, ToolboxItemSettings>> ToolboxItemSettingsDic = null!;

    public ClassBlocksPalette(in string toolboxXamlFileOrFolder, in bool isMainOnly = false)
    {
      ToolboxXamlFileOrFolder = toolboxXamlFileOrFolder;
      IsMainOnly = isMainOnly;
      // Only stores the factory, so a bad path or malformed file surfaces at the first data
      // access, not here.
      ToolboxItemSettingsDic = new Lazy<ReadOnlyDictionary<string, ToolboxItemSettings>>(() => Init(in ToolboxXamlFileOrFolder));
    }

    /// <summary>
    /// Returns the path as given, which is a file path when a single file was passed.
    /// </summary>
    public string Folder => ToolboxXamlFileOrFolder;
    public IEnumerable<string> AllKeys => ToolboxItemSettingsDic.Value.Keys;
    public IEnumerable<ToolboxItemSettings> AllBlocks => ToolboxItemSettingsDic.Value.Values;

    public bool ContainsBlock(in string internalName) => ToolboxItemSettingsDic.Value.ContainsKey(internalName);

    /// <summary>
    /// Returns the result of CreateClone rather than the cached instance; an unknown key throws
    /// KeyNotFoundException.
    /// </summary>
    public ToolboxItemSettings this[string key]
    {
      get
      {
        return ToolboxItemSettingsDic.Value[key].CreateClone();
      }
    }

    /// <summary>
    /// Scans all blocks linearly and returns the first match, or null if there is none; unlike the
    /// indexer, it hands out the cached instance itself.
    /// </summary>
    public ToolboxItemSettings? GetByChatGPTFuncName(string funcName)
    {
      return ToolboxItemSettingsDic.Value.Values.FirstOrDefault(x => x.ChatGPTFuncName == funcName);
    }

    /// <summary>
    /// Requires a letter or underscore first, then letters, digits or underscores, in any case;
    /// "my_x1" passes and "1abc" fails.
    /// </summary>
    private static readonly Regex ValidPrefixRegex = new Regex("^[a-z_]+[a-z0-9_]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    internal static IEnumerable<ToolboxItemSettings> GetToolboxItemSettingsListFromXaml(in string toolboxXamlFile)
    {
      (string prefix, bool useDisplayName) = GetFileParameters(in toolboxXamlFile);

      // Load XAML file, as an XML file and parse all in it..
      XDocument classBlockPaletteXamlDoc = XDocument.Load(toolboxXamlFile);

      List<ToolboxSettings> toolboxSettingsList = new List<ToolboxSettings>();
      List<ToolboxItemSettings> toolboxItemSettingsList = new List<ToolboxItemSettings>();

#nullable disable

      // Find all ToolboxSettings.
      IEnumerable<XElement> xToolboxSettingsList = classBlockPaletteXamlDoc.Descendants().Where(x => x.Name.LocalName == "ToolboxSettings");

      // Create ToolboxSettings.
      foreach (XElement xToolboxSettings in xToolboxSettingsList)
      {
        IDictionary<string, object> dic = xToolboxSettings.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value);
        // Groups receive the file's useDisplayName flag; every other constructor argument starts
        // null and comes from the attributes.
        var toolboxSettings = new ToolboxSettings(null, null, null, null, null, null, null, null, useDisplayName).InitProperties(ref dic);

        // Special case - replace the MyBlocks name and key with the caption.
        if (!string.IsNullOrWhiteSpace(toolboxSettings.Caption))
        {
          // A group called MyBlocks that has a caption is renamed to that caption, and the same
          // rule is applied to its key.
          if (toolboxSettings.Name == "MyBlocks")
          {
            // The with expression makes a new record, so the items built below reference the
            // renamed group.
            toolboxSettings = toolboxSettings with { Name = toolboxSettings.Caption };
          }
          if (toolboxSettings.Key == "MyBlocks")
          {
            toolboxSettings = toolboxSettings with { Key = toolboxSettings.Caption };
          }
        }

        toolboxSettingsList.Add(toolboxSettings);

        List<ToolboxItemSettings> toolboxItemSettingsListLocal = new();

        // Find all ToolboxItemSettings, in this ToolboxSettings group.
        List<XElement> toolboxItemSettingsXList = xToolboxSettings.Descendants().Where(x => x.Name.LocalName == "ToolboxItemSettings").ToList();

        // Create new ToolboxItemSettings.
        foreach (XElement xToolboxItemSettings in toolboxItemSettingsXList)
        {
          dic = xToolboxItemSettings.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value);
          // Each item gets the group as it stands after renaming, plus the prefix and flag taken
          // from the file name.
          var toolboxItemSetings = new ToolboxItemSettings(toolboxSettings, null, null, 0, 0, null, null, null, null, true, null, null, null, null, null, null, null, null, null, null, null, null, prefix, useDisplayName);
          toolboxItemSetings.InitProperties(ref dic);

          // Only direct children are searched, and Properties, ConnectorsSettings and Code must
          // each appear exactly once, or Single throws.
          var toolboxItemSettingsChildrenXList = xToolboxItemSettings.Elements();

          #region read properties... 
          // <p:ToolboxItemSettings.Properties>
          // 	<ns:PropertiesCollection>
          // 		<ns:Property Name="Query" PropertyType="String" Optional="True" V="True" />
          // 	</ns:PropertiesCollection>
          // </p:ToolboxItemSettings.Properties>
          Dictionary<string, Property>? propertyCollection = toolboxItemSettingsChildrenXList.Single(x => x.Name.LocalName == "ToolboxItemSettings.Properties").Elements().Single(x => x.Name.LocalName == "PropertiesCollection").Elements().Select(x => (IDictionary<string, object>)x.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value)).Select(dic => new Property().InitProperties(ref dic)).ToDictionary(p => p.Name, p => p);
          // Reflection sets the property because the constructor leaves it null; property names
          // must be unique within an item, or ToDictionary throws.
          typeof(ToolboxItemSettings).GetProperty(nameof(ToolboxItemSettings.Properties))!.SetValue(toolboxItemSetings, new ReadOnlyDictionary<string, Property>(propertyCollection));
          #endregion

          #region read connectors...
          // <p:ToolboxItemSettings.ConnectorsSettings>
          // 	<ns:ConnectorsSettingsCollection>
          // 		<ns:ConnectorSettings Name="result" Caption="Result" SmartBorder="18" Alignment="Right" Order="100" />
          // 	</ns:ConnectorsSettingsCollection>
          // </p:ToolboxItemSettings.ConnectorsSettings>
          Dictionary<string, ConnectorSettings>? connectorsCollection = toolboxItemSettingsChildrenXList.Single(x => x.Name.LocalName == "ToolboxItemSettings.ConnectorsSettings").Elements().Single(x => x.Name.LocalName == "ConnectorsSettingsCollection").Elements().Select(x => (IDictionary<string, object>)x.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value)).Select(dic => new ConnectorSettings().InitProperties(ref dic)).ToDictionary(c => c.Name, c => c);
          // Connector names must be unique within an item for the same reason.
          typeof(ToolboxItemSettings).GetProperty(nameof(ToolboxItemSettings.ConnectorsSettings))!.SetValue(toolboxItemSetings, new ReadOnlyDictionary<string, ConnectorSettings>(connectorsCollection));
          #endregion

          #region read code...
          // <p:ToolboxItemSettings.Code>
          // 	<x:String xml:space="preserve">&lt;... /&gt;</x:String>
          // </p:ToolboxItemSettings.Code>
          string code = toolboxItemSettingsChildrenXList.Single(x => x.Name.LocalName == "ToolboxItemSettings.Code")!.Value.Trim(); // Extract code string.

          // The code value must always be on one line!
          // Older files may contain the '@&' entry, which is a special case and is escaped to '@&amp;'.
          string codeKey = "\"Code\": \"";
          // Serializing through a record gives JSON string escaping of quotes, backslashes and
          // line breaks without hand-written rules.
          // Tabs become two spaces before the escaping, so an escaped backslash is left whole.
          var codeJson = JsonConvert.SerializeObject(new CodeContainer(code.Replace("\t", "  ")), Formatting.Indented);
          // Takes the JSON-escaped text after the "Code" key and strips the brace, whitespace and
          // the one closing quote, so the stored code stays on one line with escaped newlines. A
          // bare '@&' is turned into '@&amp;'.
          var escapedCode = codeJson[(codeJson.IndexOf(codeKey) + codeKey.Length)..].Trim().TrimEnd('}').TrimEnd()[..^1].Replace("'@&'", "'@&amp;'");
          // The code is wrapped in literal backslash-n text, not real newlines. For example, the
          // code x<tab>= "y" becomes x  = "y", then serializes to "Code": "x  = \"y\"". After
          // slicing, that yields x  = \"y\", which is stored as \nx  = \"y\"\n.
          typeof(ToolboxItemSettings).GetProperty(nameof(ToolboxItemSettings.Code))!.SetValue(toolboxItemSetings, $"\\n{escapedCode}\\n");
          #endregion

          toolboxItemSettingsListLocal.Add(toolboxItemSetings);
        }
        // Items are appended group by group, in document order.
        toolboxItemSettingsList.AddRange(toolboxItemSettingsListLocal);
      }
#nullable enable
      return toolboxItemSettingsList;
    }

    /// <summary>
    /// Reads an optional parenthesised suffix of the file name. "T(abc,useDisplayName)" gives
    /// ("abc", true), "T(useDisplayName)" gives ("", true), "T(abc)" gives ("abc", false), and "T"
    /// gives ("", false).
    /// </summary>
    internal static (string, bool) GetFileParameters(in string toolboxXamlFile)
    {
      #region get prefix   AUTOPREFIXER.xaml     AUTOPREFIXER(prefix,useDisplayName).xaml  AUTOPREFIXER(prefix)   AUTOPREFIXER(useDisplayName)
      string prefix = "";
      bool useDisplayName = false;
      var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(toolboxXamlFile).Trim();
      if (fileNameWithoutExtension.EndsWith(')'))
      {
        #region correct names
        int startParam = fileNameWithoutExtension.IndexOf('(');
        // A '(' at index 0 or a missing '(' leaves the defaults, even when the name ends with ')'.
        if (startParam > 0)
        {
          // Takes the text between the first '(' and the final ')'; for "T(a,b)" this is
          // Substring(2, 6-1-2=3), which is "a,b".
          var parametersString = fileNameWithoutExtension.Substring(startParam + 1, fileNameWithoutExtension.Length - startParam - 2);
          // Empty entries are dropped, so "T()" yields zero parameters and throws below, while
          // "T(a,,b)" counts as two.
          var parameters = parametersString.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
          if (parameters.Length == 2)
          {
            if (!ValidPrefixRegex.IsMatch(parameters[0])) throw new Exception($"Incorrect first file-parameter '{parameters[0]}' in the '{toolboxXamlFile}' file.");
            prefix = parameters[0];
            // With two parameters the order is fixed: the prefix comes first and useDisplayName
            // second.
            if (string.Compare(parameters[1], "useDisplayName", StringComparison.OrdinalIgnoreCase) != 0) throw new Exception($"Unknow second file-parameter '{parameters[1]}' in the '{toolboxXamlFile}' file.");
            useDisplayName = true;
          } 
          else if(parameters.Length == 1)
          {
            // A lone parameter is first checked against the keyword, so a prefix spelled
            // useDisplayName can never be set on its own.
            if (string.Compare(parameters[0], "useDisplayName", StringComparison.OrdinalIgnoreCase) == 0)
            {
              useDisplayName = true;
            }
            else
            {
              if (!ValidPrefixRegex.IsMatch(parameters[0])) throw new Exception($"Incorrect file-parameter '{parameters[0]}' in the '{toolboxXamlFile}' file.");
              prefix = parameters[0];
            }
          }
          else
          {
            throw new Exception($"Incorrect file-parameters '{parametersString}' in the '{toolboxXamlFile}' file.");
          }
        }
        #endregion
      }
      #endregion

      return (prefix, useDisplayName);
    }

    /// <summary>
    /// Its property name produces the "Code" key that the slicing in the parser searches for, so
    /// renaming it would break that step.
    /// </summary>
    private record CodeContainer(string Code);
  }
}
