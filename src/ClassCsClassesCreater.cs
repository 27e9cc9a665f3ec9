/*
 * Produces C# source text for three constant classes from the blocks palette: BlocksConstants,
 * PropertiesConstants and ConnectionsConstants. Each Create method reads the palette anew and
 * writes two things: flat constants that hold the raw names, and nested per-group or per-block
 * classes whose constants point to those flat ones. getClassName gives nested classes the same
 * names as the flat BlocksConstants fields, and HasProperty relies on that match when it reflects
 * over the compiled output. The palette is the only state the methods share, so they can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Helpers;
using DorneVik.Models;

namespace DorneVik;

public class ClassCsClassesCreater
{
    private readonly ClassBlocksPalette BlocksPalette;

    public ClassCsClassesCreater(ClassBlocksPalette blocksPalette)
    {
        BlocksPalette = blocksPalette;
    }

    private static string GetGroupName(in ToolboxSettings toolboxSettings, in string originalGroupName)
    {
        // Caption is used only when useDisplayName is set and Caption has non-whitespace text. For
        // example, useDisplayName true with Caption " " falls back to the original group name, and
        // the chosen text is then converted by toCsName.
        return (toolboxSettings.useDisplayName ? string.IsNullOrWhiteSpace(toolboxSettings.Caption) ? originalGroupName : toolboxSettings.Caption : originalGroupName).toCsName();
    }

    public string CreateBlocksClasses()
    {
        var builder = new StringBuilder("public static class BlocksConstants");
        builder.AppendLine().AppendLine("{");
        var customValues = BlocksPalette.AllKeys.Select(k => BlocksPalette[k]);
        var groupedByToolbox = customValues.GroupBy(i => i.ToolboxSettings.Name);
        // ToolboxSettings records compare by value, the dictionary member by its entries, so
        // Distinct merges only equal settings. Two unequal settings with the same
        // Name, or a null Name, make ToDictionary throw.
        var toolboxSettingsLookup = customValues.Select(i => i.ToolboxSettings).Distinct().ToDictionary(x=>x.Name,x=>x);
        // The ordered query is enumerated twice, for Groups and for the group classes, and sorts
        // the same way each time, so both come out in the same order.
        var groups = groupedByToolbox.Select(g => g.Key).OrderBy(a=> a);
        var groupsSb = new StringBuilder("public static class Groups");
        groupsSb.AppendLine().AppendLine("{");
        foreach (var g in groups)
        {
            var caption = GetGroupName(toolboxSettingsLookup[g], g);
            // Each constant's value is its own converted name, not the raw toolbox Name.
            groupsSb.AppendLine($"public const string {caption} = \"{caption}\";");
        }

        groupsSb.AppendLine("}");
        builder.Append(groupsSb);

        foreach (var g in groups)
        {
            var groupName = GetGroupName(toolboxSettingsLookup[g], g);
            var resultSb = new StringBuilder("public static class " + groupName);
            resultSb.AppendLine().AppendLine("{");
            // GroupBy yields each key once, so Single always finds exactly one group for a key
            // taken from the same grouping.
            foreach (var item in groupedByToolbox.Single(gr => gr.Key == g).OrderBy(i => i.InternalName))
            {
                var constName = (item.useDisplayName ? item.DisplayName : item.InternalName).toCsName();
                // Points to the flat constant written in the last loop, which is built from the
                // same prefix and converted-name expression, so the two names match.
                resultSb.AppendLine($"public const string {constName} = BlocksConstants.{item.blockPrefix}{constName};");
            }

            resultSb.AppendLine("}");
            builder.Append(resultSb);
        }

        builder.AppendLine();
        // This ordering key is not converted by toCsName, so the sort order can differ from the
        // order of the generated constant names.
        foreach (var t in customValues.OrderBy(i => i.useDisplayName ? i.blockPrefix + i.DisplayName : i.InternalName))
        {
            var constName = (t.useDisplayName ? t.DisplayName : t.InternalName).toCsName();
            // The value is the raw InternalName, which is the text HasProperty searches for in the
            // compiled constants.
            builder.AppendLine($"public const string {t.blockPrefix}{constName} = \"{t.InternalName}\";");
        }
        builder.AppendLine("}");
        return builder.ToString();
    }

    public string CreatePropertiesClasses()
    {
        // Two blocks that share a prefix and a property key produce the same line, and the set
        // keeps only one copy.
        var propertiesConstList = new HashSet<string>();
        var values = BlocksPalette.AllKeys.Select(k => BlocksPalette[k]).OrderBy(i => i.InternalName);
        var csClassSb = new StringBuilder();
        foreach (var internalInfo in values)
        {
            var builder = new StringBuilder("public static class " + getClassName(in internalInfo));
            builder.AppendLine().AppendLine("{");
            foreach (var pair in internalInfo.Properties.OrderBy(p=> p.Key))
            {
                var constName = pair.Key.toCsName();
                // Every block's name is checked, not just the current block's. For example, a
                // property "Speed" where any block's name converts to "Speed" becomes Speed_ in
                // both the block class and the flat constant.
                if (values.Any(i => (i.useDisplayName ? i.DisplayName : i.InternalName).toCsName() == constName))
                {
                    constName = constName + "_";
                }

                propertiesConstList.Add($"public const string {internalInfo.blockPrefix}{constName} = \"{pair.Key}\";");
                builder.AppendLine($"public const string {constName} = PropertiesConstants.{internalInfo.blockPrefix}{constName};");
            }

            builder.AppendLine("}");
            csClassSb.Append(builder);
        }
        var resultSb = new StringBuilder("public static class PropertiesConstants");
        resultSb.AppendLine().AppendLine("{");
        var constValuesList = propertiesConstList.ToList();
        // The default string comparer sorts whole lines. Every line starts with the same text, so
        // the order follows the constant names.
        constValuesList.Sort();
        constValuesList.ForEach(p => resultSb.AppendLine(p).AppendLine());
        // Per-block classes are written inside PropertiesConstants, after all the flat constants.
        resultSb.Append(csClassSb);
        resultSb.AppendLine("}");
        return resultSb.ToString();
    }

    public static bool HasProperty(in string internalName, in string propertyName)
    {
       // Looks in the compiled constants, not the palette: the BlocksConstants field that holds
       // internalName is named like the block's class (prefix and display name included).
       // propertyName must be the generated constant name, including any "_" suffix. A missing
       // block gives false.
       string name = internalName;
       var className = typeof(BlocksConstants).GetFields().FirstOrDefault(f => name.Equals(f.GetRawConstantValue()))?.Name;
       var t = className is null ? null : typeof(PropertiesConstants).GetNestedType(className);
       return t != null && t.GetField(propertyName ,System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly) != null;
    }

    public string CreateConnectionsClasses()
    {
        var builder = new StringBuilder("public static class ConnectionsConstants");
        builder.AppendLine().AppendLine("{");
        var values = BlocksPalette.AllKeys.Select(k => BlocksPalette[k]).OrderBy(i => i.InternalName);

        // List plus Contains removes duplicate keys and keeps first-seen order, which is blocks by
        // InternalName and then dictionary order; unlike properties, nothing is sorted.
        var inConnectionsList = new List<string>();
        var outConnectionsList = new List<string>();
        var csClassSb = new StringBuilder();
        foreach (var internalInfo in values)
        {
            foreach (var pair in internalInfo.ConnectorsSettings)
            {
                if (pair.Value.IsInConnector)
                {
                    if (!inConnectionsList.Contains(pair.Key))
                        inConnectionsList.Add(pair.Key);
                }
                else if (pair.Value.IsOutConnector)
                {
                    if (!outConnectionsList.Contains(pair.Key))
                        outConnectionsList.Add(pair.Key);
                }
                else
                {
                    // A connector that is neither in nor out aborts the whole generation, so no
                    // partial text is returned.
                    throw new Exception("'" + pair.Key + "' - is not 'in' and not 'out' connector.");
                }
            }

            var className = getClassName(in internalInfo);
            
            var classBuilder = new StringBuilder("public static class " + className);
            classBuilder.AppendLine().AppendLine("{");
            foreach (var pair in internalInfo.ConnectorsSettings)
            {
                // The qualified name is needed because a block class may have its own nested In or
                // Out class, and a bare "In." would resolve to that class instead of the top-level
                // one.
                classBuilder.AppendLine($"public const string {getConnectorName(pair.Key)} = ConnectionsConstants.{(pair.Value.IsInConnector ? "In." : "Out.")+getConnectorName(pair.Key)};");
            }

            if (internalInfo.ConnectorsSettings.Values.Any(c => c.IsInConnector))
            {
                var inSb = new StringBuilder("public static class In");
                inSb.AppendLine().AppendLine("{");
                foreach (var connector in internalInfo.ConnectorsSettings.Values.Where(c => c.IsInConnector))
                {
                    // This refers to a member made from the dictionary key, so it only resolves if
                    // connector.Name converts to the same text as its key.
                    inSb.AppendLine($"public const string {getConnectorName(connector.Name)} = {className}.{getConnectorName(connector.Name)};");
                }

                inSb.AppendLine("}");
                classBuilder.Append(inSb);
            }

            if (internalInfo.ConnectorsSettings.Values.Any(c => c.IsOutConnector))
            {
                var outSb = new StringBuilder("public static class Out");
                outSb.AppendLine().AppendLine("{");
                foreach (var connector in internalInfo.ConnectorsSettings.Values.Where(c => c.IsOutConnector))
                {
                    outSb.AppendLine($"public const string {getConnectorName(connector.Name)} = {className}.{getConnectorName(connector.Name)};");
                }

                outSb.AppendLine("}");
                classBuilder.Append(outSb);
            }

            classBuilder.AppendLine("}").AppendLine();
            csClassSb.Append(classBuilder);
        }

        // The top-level In and Out classes come before the per-block classes. An empty list joins
        // to an empty string, which leaves one blank line inside the class.
        builder.AppendLine("public static class In");
        builder.AppendLine("{");
        var inSection =
            string.Join(Environment.NewLine,
                inConnectionsList.Select(c => $"public const string {getConnectorName(in c)} = \"{c}\";"));
        builder.AppendLine(inSection);
        builder.AppendLine("}").AppendLine();
        builder.AppendLine("public static class Out");
        builder.AppendLine("{");

        var outSection =
            string.Join(Environment.NewLine,
                outConnectionsList.Select(c => $"public const string {getConnectorName(in c)} = \"{c}\";"));
        builder.AppendLine(outSection);
        builder.AppendLine("}").AppendLine();
        builder.Append(csClassSb);
        builder.AppendLine("}");
        return builder.ToString();
    }

   
    internal static string getConnectorName(in string s)
    {
        // "In" and "Out" become "In_" and "Out_" because C# forbids a member named like its
        // enclosing class or a nested class beside it.
        return s is "In" or "Out" ? s + "_" : s.toCsName();
    }

    public static string getClassName(in ToolboxItemSettings item)
    {
      return  item.blockPrefix+(item.useDisplayName ? item.DisplayName : item.InternalName).toCsName();
    }
}
