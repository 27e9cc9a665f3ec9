/*
 * Builds a read-only catalog of toolbox item settings, keyed by internal name, from the XAML files
 * in one folder, loading it lazily on first use. _init collects the top-level *.xaml files,
 * optionally only the one named maintoolbox, and passes each to LoadToolboxFromFile. That method
 * parses the file as XML: every ToolboxSettings element becomes group settings, and each
 * ToolboxItemSettings nested in it gets its properties, connectors and code set through
 * reflection. CheckFilename reads a parenthesized option suffix in the file name, giving a block
 * prefix and a display-name flag that are passed to every item from that file.
 */
using Helpers;
using Newtonsoft.Json;
using DorneVik.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DorneVik
{
    public class BlocksPalette
    {
        private readonly string _toolboxXamlFolder;
        /// <summary>
        /// When true only the file whose name without extension is "maintoolbox", compared in lower
        /// case, is loaded.
        /// </summary>
        private readonly bool _isMainOnly = false;
        /// <summary>
        /// Lazy defers all file reading to the first use of AllKeys, the indexer or
        /// GetByChatGPTFuncName; its default mode is thread-safe, and an exception thrown while
        /// loading is cached and rethrown on later accesses.
        /// </summary>
        private readonly Lazy<ReadOnlyDictionary<string, ToolboxItemSettings>> _toolboxItemSettingsDic = null;

        public BlocksPalette(in string toolboxXamlFolder, in bool isMainOnly = false)
        {
            this._toolboxXamlFolder = toolboxXamlFolder;
            this._isMainOnly = isMainOnly;
            this._toolboxItemSettingsDic = new Lazy<ReadOnlyDictionary<string, ToolboxItemSettings>>(() => _init(_toolboxXamlFolder));
        }

        public string Folder { get => _toolboxXamlFolder; }
        public IEnumerable<string> AllKeys { get => _toolboxItemSettingsDic.Value.Keys; }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key, and returns CreateClone() of the stored
        /// item instead of the stored item itself.
        /// </summary>
        public ToolboxItemSettings this[string key] { get => _toolboxItemSettingsDic.Value[key].CreateClone(); }
        /// <summary>
        /// Scans every item linearly and returns the first match in dictionary order, or null when
        /// none matches.
        /// </summary>
        public ToolboxItemSettings GetByChatGPTFuncName(string funcName) =>
            _toolboxItemSettingsDic.Value.Values.FirstOrDefault(x => x.ChatGPTFuncName == funcName);

        /// <summary>
        /// Directory.GetFiles throws if the folder is missing, an empty folder yields an empty
        /// dictionary, and two items with the same InternalName, even from different files, make
        /// ToDictionary throw.
        /// </summary>
        private ReadOnlyDictionary<string, ToolboxItemSettings> _init(in string toolboxXamlFolder)
        {
            var list = new List<ToolboxItemSettings>();

            //get the files
            var files = Directory.GetFiles(toolboxXamlFolder, "*.xaml", SearchOption.TopDirectoryOnly).AsEnumerable();

            //filter by filename (if needed)
            if (this._isMainOnly) files = files.Where(f => Path.GetFileNameWithoutExtension(f).ToLower() == "maintoolbox");

            //read files and fill the result list
            foreach (var f in files)
            {
                var items = LoadToolboxFromFile(f);
                list.AddRange(items);
            }
            return new ReadOnlyDictionary<string, ToolboxItemSettings>(list.ToDictionary(x => x.InternalName, x => x));
        }

        /// <summary>
        /// A prefix must start with a letter or underscore and go on with letters, digits or
        /// underscores, in either case: "my_Blocks2" matches, "2blocks" and "my-blocks" do not.
        /// </summary>
        static readonly Regex validPrefixRegex = new(@"^[a-z_]+[a-z0-9_]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Each ToolboxItemSettings element needs exactly one Properties, one ConnectorsSettings
        /// and one Code child, or Single throws; duplicate property or connector names make
        /// ToDictionary throw.
        /// </summary>
        internal static IEnumerable<ToolboxItemSettings> LoadToolboxFromFile(in string toolboxXamlFile)
        {
            // The file-name options are checked before the XML is loaded, so a bad name fails
            // without reading the file.
            var (prefix, useDisplayIfNoCaption) = CheckFilename(in toolboxXamlFile);

            //read xaml file as xml and then to the objects map
            var xDoc = XDocument.Load(toolboxXamlFile);

            var toolboxSettingsList = new List<ToolboxSettings>();
            var toolboxItemSettingsList = new List<ToolboxItemSettings>();
            // Elements are matched by local name only, so any XML namespace or prefix is ignored.
            foreach (var tbe in xDoc.Descendants().Where(x => x.Name.LocalName == "ToolboxSettings"))
            {
                var toolboxAttrs = tbe.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value);

                ToolboxSettings ts = new ToolboxSettings(useDisplayName: useDisplayIfNoCaption);
                var toolboxSettings = ts.InitProperties(toolboxAttrs);
                // With a caption present, a Name or Key equal to the placeholder "MyBlocks" is
                // replaced by the caption, each time through a with-expression that yields a
                // changed copy.
                if (!string.IsNullOrWhiteSpace(toolboxSettings.Caption))
                {
                    if (toolboxSettings.Name == "MyBlocks") toolboxSettings = toolboxSettings with { Name = toolboxSettings.Caption };
                    if (toolboxSettings.Key == "MyBlocks") toolboxSettings = toolboxSettings with { Key = toolboxSettings.Caption };
                }
                toolboxSettingsList.Add(toolboxSettings);

                var items = new List<ToolboxItemSettings>();
                // Descendants searches at any depth below this group element, not just its direct
                // children.
                var tbeItemSettingsList = tbe.Descendants().Where(x => x.Name.LocalName == "ToolboxItemSettings").ToList();
                foreach (var tbie in tbeItemSettingsList)
                {
                    var toolboxItemAttrs = tbie.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value);

                    // Each item gets the group settings after the caption substitution, together
                    // with the file's prefix and flag.
                    ToolboxItemSettings tis = new(toolboxSettings, blockPrefix: prefix, useDisplayName: useDisplayIfNoCaption);
                    tis.InitProperties(toolboxItemAttrs);

                    var tbieChildren = tbie.Elements();
                    //--- load item fields (properties)
                    var toolboxItemPropertiesDic = tbieChildren.Single(x => x.Name.LocalName == "ToolboxItemSettings.Properties")
                            .Elements().Single(x => x.Name.LocalName == "PropertiesCollection")
                            .Elements().Select(x => x.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value))
                            .Select(dic => new Property().InitProperties(dic))
                            .ToDictionary(p => p.Name, p => p);
                    // The property map is set through reflection as a read-only dictionary keyed
                    // by each Property's Name.
                    typeof(ToolboxItemSettings).GetProperty(nameof(tis.Properties))
                        .SetValue(tis, new ReadOnlyDictionary<string, Property>(toolboxItemPropertiesDic));

                    //--- load item connectors
                    var toolboxItemConnectorsDic = tbieChildren.Single(x => x.Name.LocalName == "ToolboxItemSettings.ConnectorsSettings")
                            .Elements().Single(x => x.Name.LocalName == "ConnectorsSettingsCollection")
                            .Elements().Select(x => x.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value))
                            .Select(dic => new ConnectorSettings().InitProperties(dic))
                            .ToDictionary(c => c.Name, c => c);
                    typeof(ToolboxItemSettings).GetProperty(nameof(tis.ConnectorsSettings))
                        .SetValue(tis, new ReadOnlyDictionary<string, ConnectorSettings>(toolboxItemConnectorsDic));

                    // Value joins all text inside the element, and the result is trimmed at both
                    // ends.
                    var code = tbieChildren.Single(x => x.Name.LocalName == "ToolboxItemSettings.Code").Value.Trim();
                    // Marker that locates the start of the string value in the serialized JSON.
                    string codeContainerName = "\"Code\": \"";

                    // Indented output places the value after the marker on its own line; the slice
                    // below keeps what follows the marker, trims, strips the closing brace and
                    // whitespace, drops the last character (the closing quote), and then writes
                    // '@&' as the XML entity form.
                    string codeForJson = JsonConvert.SerializeObject(
                        value: new CodeContainer(code.Replace("\t", "  ")),
                        formatting: Formatting.Indented);
                    // The code is run through a JSON serializer to escape it, then the text
                    // between "Code": " and the closing quote is cut out. For example, code a"b
                    // becomes a\"b. Tabs become two spaces before the escaping.
                    codeForJson = codeForJson[(codeForJson.IndexOf(codeContainerName) + codeContainerName.Length)..].Trim()
                        .TrimEnd('}')
                        .TrimEnd()[..^1]
                        .Replace("'@&'", @"'@&amp;'");
                    // The wrappers are the literal two-character sequence backslash-n, not
                    // newlines: code a"b is stored as the text \na\"b\n.
                    typeof(ToolboxItemSettings).GetProperty(nameof(tis.Code)).SetValue(tis, $"\\n{codeForJson}\\n");

                    items.Add(tis);
                }
                // Items from all groups are flattened into one list in document order.
                toolboxItemSettingsList.AddRange(items);
            }

            return toolboxItemSettingsList;
        }


        /// <summary>
        /// "Blocks(my_pfx, useDisplayName)" gives ("my_pfx", true), "Blocks(useDisplayName)" gives
        /// ("", true), "Blocks(pfx)" gives ("pfx", false), and a name without a closing parenthesis
        /// gives ("", false).
        /// </summary>
        internal static (string prefix, bool useDisplayIfNoCaption) CheckFilename(in string toolboxXamlFile)
        {
            //отдельные файлы могут указать свой префикс который будет добавляем к названию/камеля/... блоков.
            //для этого в качестве ключевых слов в названии файла через запятую указываются опции:
            string prefix = "";
            var useDisplayIfNoCaption = false;

            var filename = Path.GetFileNameWithoutExtension(toolboxXamlFile).Trim();
            if (filename.EndsWith(')'))
            {
                var i_BracketOpen = filename.IndexOf('(');
                // Requires text before the '(': a name starting with '(' or lacking one is treated
                // as having no options.
                if (i_BracketOpen > 0)
                {
                    // Takes the text between the first '(' and the final ')': "A(x, y)" gives "x,
                    // y".
                    var pars = filename[(i_BracketOpen + 1)..^1];
                    // Empty entries are dropped, so "A(x,)" has one argument and "A()" has none
                    // and throws below.
                    var args = pars.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    // With two arguments the order is fixed: the prefix first, then
                    // useDisplayName.
                    if (args.Length == 2)
                    {
                        if (!validPrefixRegex.IsMatch(args[0])) throw new Exception($"Incorrect first file-parameter '{args[0]}' in the '{toolboxXamlFile}' file.");
                        prefix = args[0];

                        if (string.Compare(args[1], "useDisplayName", StringComparison.OrdinalIgnoreCase) != 0) throw new Exception($"Unknow second file-parameter '{args[1]}' in the '{toolboxXamlFile}' file.");
                        useDisplayIfNoCaption = true;
                    }
                    else if (args.Length == 1)
                    {
                        if (string.Compare(args[0], "useDisplayName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            useDisplayIfNoCaption = true;
                        }
                        else
                        {
                            if (!validPrefixRegex.IsMatch(args[0])) throw new Exception($"Incorrect file-parameter '{args[0]}' in the '{toolboxXamlFile}' file.");
                            prefix = args[0];
                        }
                    }
                    else
                        throw new Exception($"Incorrect file-parameters '{pars}' in the '{toolboxXamlFile}' file.");
                }
            }

            return (prefix, useDisplayIfNoCaption);
        }

        /// <summary>
        /// Gives the serializer an object whose JSON has the shape {"Code": "..."}, so that the
        /// escaped string can be cut out.
        /// </summary>
        private record CodeContainer(string Code);
    }
}
