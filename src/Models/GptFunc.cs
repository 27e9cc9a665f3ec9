/*
 * Builds a one-line text signature of a callable function from toolbox item settings, which a
 * derived item can optionally overlay. CreateFunFrom picks the function name and gathers arguments
 * through getArguments, which turns each property into a GptFuncArgument and drops any property
 * that CreateFrom rejects. ToText then renders the name and arguments as a single line.
 */
namespace DorneVik.Models;

public class GptFunc
{
    public const string UnknownFun = "NotImplemented";
    public const string ConnectorErrorTag = "ConnectorError";
    public const string ConnectorErrorComment = $"# {ConnectorErrorTag} ";

    /// <summary>
    /// Only the base item's keys are walked. A derived item can therefore replace a property's
    /// settings but cannot add a property of its own, and the result keeps the order of the base
    /// item's Properties enumeration.
    /// </summary>
    protected static IEnumerable<GptFuncArgument> getArguments(
        in ToolboxItemSettings item,
        ToolboxItemSettings? derivedItem,
        bool includeOptional = false)
    {
        List<GptFuncArgument> result = new ();

        foreach (KeyValuePair<string, Property> kvp in item.Properties)
        {
            Property prop = (derivedItem is not null && derivedItem.Properties.ContainsKey(kvp.Key))
                ? derivedItem.Properties[kvp.Key]
                : kvp.Value;

            GptFuncArgument? argument = GptFuncArgument.CreateFrom(in prop, includeOptional);
            if (argument is not null)
            {
                result.Add(argument);
            }
        }

        return result;
    }

    public static GptFunc CreateFunFrom(
        in ToolboxItemSettings item,
        ToolboxItemSettings? derivedItem,
        bool includeOptional = false)
    {
        // The derived item's ProtoName wins, then the base item's ProtoName, and ChatGPTFuncName
        // is the last fallback.
        string name = derivedItem?.ProtoName ?? item.ProtoName ?? item.ChatGPTFuncName;
        IEnumerable<GptFuncArgument> arguments = getArguments(in item, derivedItem, includeOptional);
        bool isDerived = derivedItem is not null;
        return new(in name, in arguments, item.InternalName, item.ChatGPTPalettePrefix, in isDerived);
    }

    protected GptFunc(
        in string name,
        in IEnumerable<GptFuncArgument> arguments,
        in string internalName,
        in string palettePrefix,
        in bool isDerived)
    {
        FuncName = name;
        Arguments = arguments;
        InternalName = internalName;
        PalettePrefix = palettePrefix;
        IsDerived = isDerived;
    }

    public string PalettePrefix
    {
        get;
    }

    public string InternalName
    {
        get;
    }

    public string FuncName
    {
        get;
    }
    public bool IsDerived
    {
        get;
    }
    public IEnumerable<GptFuncArgument> Arguments
    {
        get;
    }

    /// <summary>
    /// Example: name Send with arguments "[String] $to" and "[ref] $id" gives "function
    /// Send([String] $to, [ref] $id)"; with no arguments it gives "function Send()".
    /// </summary>
    public string ToText()
    {
        string arguments = string.Join(", ", Arguments.Select(a => a.ToText()));
        return $"function {FuncName}({arguments})";
    }
}
