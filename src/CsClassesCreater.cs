/*
 * Generates C# source text for three static constant classes from the blocks palette:
 * BlocksConstants, PropertiesConstants and ConnectionsConstants. Each one is returned as an
 * unformatted string built with StringBuilder. Each generator reads the palette at call time
 * through AllKeys and the indexer, and mostly orders blocks by internal name. Nested classes in
 * the generated code alias top-level constants of the same generated class, so names built in
 * separate loops must agree. Block class names come from getClassName, whose scheme matches the
 * BlocksConstants field names that HasProperty reflects over.
 */
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Helpers;
using DorneVik.Models;
using static Helpers.StringExtentions;

namespace DorneVik;

/// <summary>
/// Holds only the palette, and every Create method re-reads it, so each call reflects the palette's
/// current contents.
/// </summary>
public class CsClassesCreater(BlocksPalette blocksPalette) {
    /// <summary>
    /// Checks, by reflection over the generated PropertiesConstants type, whether the nested block
    /// class (named like the BlocksConstants field that holds the internal name) declares a public
    /// static field with that name.
    /// </summary>
    public static bool HasProperty(in string internalName, in string propertyName) 
        => internalName is var name
           && typeof(BlocksConstants).GetFields().FirstOrDefault(f => name.Equals(f.GetRawConstantValue())) is { } blockField
           && typeof(PropertiesConstants).GetNestedType(blockField.Name) is { } blockType
           && blockType.GetField(propertyName, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) is not null;
    
    // ----------------------------------------------------------------------------------------

    private readonly BlocksPalette _blocksPalette = blocksPalette;

    // ----------------------------------------------------------------------------------------

    public string CreateBlocksClasses() {
        // Output layout is a Groups class of group-name constants, then one nested class per group
        // whose constants alias the flat constants, then the flat list of prefixed constants whose
        // values are the internal names.
        StringBuilder resultSb = new("public static class BlocksConstants");
        resultSb.AppendLine().AppendLine("{");

        IEnumerable<ToolboxItemSettings> allItemSettings = _blocksPalette.AllKeys.Select(k => _blocksPalette[k]);
        
        // GroupBy is lazy, so groups is evaluated again on each use below, including every Single
        // call inside the loop.
        var groups = allItemSettings.GroupBy(i => i.ToolboxSettings.Name);
        // Keyed by Name, and ToDictionary throws if two ToolboxSettings that Distinct keeps apart
        // share the same Name.
        var allGroupsSettings = allItemSettings.Select(i => i.ToolboxSettings).Distinct().ToDictionary(x => x.Name, x => x);
        var groupsNames = groups.Select(g => g.Key).OrderBy(a => a);
		
        StringBuilder groupsSb = new(@"public static class Groups");
        groupsSb.AppendLine().AppendLine("{");
        
        foreach (string? groupKey in groupsNames) {
            ToolboxSettings groupSettings = allGroupsSettings[groupKey];
            string groupName = getGroupName(in groupSettings, in groupKey);
            // Both the constant's name and its value are the identifier from getGroupName, not the
            // raw group key.
            groupsSb.AppendLine($@"public const string {groupName} = ""{groupName}"";");
        }
        groupsSb.AppendLine("}");
        
        resultSb.Append(groupsSb);

        foreach (string groupKey in groupsNames) {
            ToolboxSettings groupSettings = allGroupsSettings[groupKey];
            string groupName = getGroupName(in groupSettings, in groupKey);
            StringBuilder groupSb = new("public static class " + groupName);
            groupSb.AppendLine().AppendLine("{");
            
            foreach (ToolboxItemSettings blockSettings in groups.Single(gr => gr.Key == groupKey).OrderBy(i => i.InternalName)) {
                string blockConstName = blockSettings.useDisplayName ? blockSettings.DisplayName : blockSettings.InternalName;
                blockConstName = blockConstName.toCsName();
                // Aliases the flat constant emitted in the final loop, so both loops must produce
                // blockPrefix plus the same toCsName result or the generated code will not
                // compile.
                groupSb.AppendLine($"public const string {blockConstName} = BlocksConstants.{blockSettings.blockPrefix}{blockConstName};");
            }
            
            groupSb.AppendLine("}");
            
            resultSb.Append(groupSb);
        }

        resultSb.AppendLine();
        
        // The sort key is blockPrefix plus DisplayName for display-named blocks but InternalName
        // alone otherwise, so the order need not follow the emitted constant names.
        foreach (ToolboxItemSettings itemSettings in allItemSettings.OrderBy(i => i.useDisplayName ? i.blockPrefix + i.DisplayName : i.InternalName)) {
            string constName = itemSettings.useDisplayName ? itemSettings.DisplayName : itemSettings.InternalName;
            constName = constName.toCsName();
            
            // HasProperty scans these flat constants: it matches the value against an internal
            // name and uses the field name to find the nested class in PropertiesConstants.
            resultSb.AppendLine($@"public const string {itemSettings.blockPrefix}{constName} = ""{itemSettings.InternalName}"";");
        }

        resultSb.AppendLine("}");

        return resultSb.ToString();
    }

    public string CreatePropertiesClasses() {
        // A set, so a line produced identically by several blocks (same prefix, name and key)
        // appears once at the top level.
        HashSet<string> allPropertiesSet = new();
        IOrderedEnumerable<ToolboxItemSettings> allItemSettings 
            = _blocksPalette.AllKeys.Select(k => _blocksPalette[k]).OrderBy(i => i.InternalName);

        StringBuilder propertiesSb = new();
        
        foreach (ToolboxItemSettings itemSettings in allItemSettings) {
            string blockClassName = getClassName(in itemSettings);
            StringBuilder blockClassSb = new("public static class " + blockClassName);
            blockClassSb.AppendLine().AppendLine("{");
            foreach (KeyValuePair<string, Property> kv in itemSettings.Properties.OrderBy(p => p.Key)) {
                string constName = kv.Key.toCsName();
                // When the property's C# name equals the C# name of any block in the palette, an
                // underscore is appended; for example, property "Color" becomes "Color_" if some
                // block is named "Color". The prefix is not part of this comparison.
                if (allItemSettings.Any(i => (i.useDisplayName ? i.DisplayName : i.InternalName).toCsName() == constName)) {
                    constName += "_";
                }
				allPropertiesSet.Add($@"public const string {itemSettings.blockPrefix}{constName} = ""{kv.Key}"";");
                // Aliases the top-level constant by the same prefixed name, which is why both
                // strings use constName after the underscore check.
                blockClassSb.AppendLine($"public const string {constName} = PropertiesConstants.{itemSettings.blockPrefix}{constName};");
            }

            blockClassSb.AppendLine("}");
            propertiesSb.Append(blockClassSb);
        }

        StringBuilder resultSb = new("public static class PropertiesConstants");
        resultSb.AppendLine().AppendLine("{");
        // Sorted with the default string comparer, and since every line begins with the same text,
        // this orders by prefix and constant name.
        var propertiesList = allPropertiesSet.ToList(); propertiesList.Sort();
        propertiesList.ForEach(p => resultSb.AppendLine(p).AppendLine());
        resultSb.Append(propertiesSb);
        resultSb.AppendLine("}");
        
        return resultSb.ToString();
    }

    public string CreateConnectionsClasses() {
        StringBuilder resultSb = new("public static class ConnectionsConstants");
        resultSb.AppendLine().AppendLine("{");

        IOrderedEnumerable<ToolboxItemSettings> allItemSettings = _blocksPalette.AllKeys.Select(k => _blocksPalette[k]).OrderBy(i => i.InternalName);

        List<string> allInConnectorsList = new();
        List<string> allOutConnectorsList = new();
        
        StringBuilder connectorsSb = new();
        
        foreach (ToolboxItemSettings itemSettings in allItemSettings) {
            foreach (KeyValuePair<string,ConnectorSettings> c in itemSettings.ConnectorsSettings) {
                // IsInConnector is tested first, so a connector flagged as both counts as in, and
                // one flagged as neither stops generation with an exception.
                if (c.Value.IsInConnector) {
                    // Contains keeps each key once, in first-seen order: blocks by internal name,
                    // then the dictionary's enumeration order. These lists are never sorted
                    // afterwards.
                    if (!allInConnectorsList.Contains(c.Key)) { allInConnectorsList.Add(c.Key); }
                }
                else if (c.Value.IsOutConnector) {
                    if (!allOutConnectorsList.Contains(c.Key)) { allOutConnectorsList.Add(c.Key); }
                }
                else {
                    throw new Exception("'" + c.Key + "' - is not 'in' and not 'out' connector.");
                }
            }

            string connectorClassName = getClassName(in itemSettings);
            StringBuilder connectorClassSb = new("public static class " + connectorClassName);
            connectorClassSb.AppendLine().AppendLine("{");

            foreach (KeyValuePair<string,ConnectorSettings> c in itemSettings.ConnectorsSettings) {
                // Aliases a member of the top-level In or Out class, which is named with the same
                // getConnectorName applied to the same key.
                connectorClassSb.AppendLine($@"public const string {getConnectorName(c.Key)} = ConnectionsConstants.{(c.Value.IsInConnector ? "In." : "Out.") + getConnectorName(c.Key)};");
            }

            if (itemSettings.ConnectorsSettings.Values.Any(c => c.IsInConnector)) { // --- In:
                StringBuilder inConnectorClassSb = new("public static class In");
                inConnectorClassSb.AppendLine().AppendLine("{");
                foreach (ConnectorSettings connector in itemSettings.ConnectorsSettings.Values.Where(c => c.IsInConnector)) {
                    // Aliases the block class's own constant, so this compiles only when
                    // connector.Name yields the same identifier as the dictionary key used above.
                    inConnectorClassSb.AppendLine($@"public const string {getConnectorName(connector.Name)} = {connectorClassName}.{getConnectorName(connector.Name)};");
                }
                inConnectorClassSb.AppendLine("}");
                connectorClassSb.Append(inConnectorClassSb);
            }

            if (itemSettings.ConnectorsSettings.Values.Any(c => c.IsOutConnector)) { // --- Out:
                StringBuilder outConnectorClassSb = new("public static class Out");
                outConnectorClassSb.AppendLine().AppendLine("{");
                foreach (ConnectorSettings connector in itemSettings.ConnectorsSettings.Values.Where(c => c.IsOutConnector)) {
                    outConnectorClassSb.AppendLine($@"public const string {getConnectorName(connector.Name)} = {connectorClassName}.{getConnectorName(connector.Name)};");
                }
                outConnectorClassSb.AppendLine("}");
                connectorClassSb.Append(outConnectorClassSb);
            }

            connectorClassSb.AppendLine("}").AppendLine();
            
            connectorsSb.Append(connectorClassSb);
        }

        resultSb.AppendLine("public static class In");
        resultSb.AppendLine("{");
        // With no in connectors, Join returns an empty string and the In class is written with
        // only a blank line inside.
        string inConnectorsText = string.Join(Environment.NewLine, allInConnectorsList.Select(c => $@"public const string {getConnectorName(in c)} = ""{c}"";"));
        resultSb.AppendLine(inConnectorsText);
        resultSb.AppendLine("}").AppendLine();

        resultSb.AppendLine("public static class Out");
        resultSb.AppendLine("{");
        string outConnectorsText = string.Join(Environment.NewLine, allOutConnectorsList.Select(c => $@"public const string {getConnectorName(in c)} = ""{c}"";"));
        resultSb.AppendLine(outConnectorsText);
        resultSb.AppendLine("}").AppendLine();
        
        resultSb.Append(connectorsSb);
        
        resultSb.AppendLine("}");

        return resultSb.ToString();
    }

    /// <summary>
    /// A connector named "In" or "Out" becomes "In_" or "Out_", since a member named like its
    /// enclosing class, or like a nested class beside it, would not compile.
    /// </summary>
    internal static string getConnectorName(in string s) => s is "In" or "Out" ? s + "_" : s.toCsName();

    /// <summary>
    /// The result is blockPrefix plus the C# form of DisplayName or InternalName, the same form
    /// used for the flat BlocksConstants field names.
    /// </summary>
    public static string getClassName(in ToolboxItemSettings item) => item.blockPrefix + (item.useDisplayName ? item.DisplayName : item.InternalName).toCsName();

    /// <summary>
    /// The caption is used only when useDisplayName is set and the caption is not blank; otherwise
    /// the group's own name is used, so a blank caption falls back to it.
    /// </summary>
    private static string getGroupName(in ToolboxSettings toolboxSettings, in string originalGroupName)
        => (toolboxSettings.useDisplayName 
            ? string.IsNullOrWhiteSpace(toolboxSettings.Caption) ? originalGroupName : toolboxSettings.Caption
            : originalGroupName)
           .toCsName();
}
