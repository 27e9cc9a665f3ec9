/*
 * Collects script code, its bound variables, required DLLs and namespaces, and writes them out as
 * JSON. Variables are added through AddVariable, Initialize tops up the namespace set with
 * defaults, and Serialize produces the final string. The default namespaces appear in the output
 * only if Initialize ran before Serialize.
 */
using Helpers;
using Newtonsoft.Json;

namespace DorneVik.Models;

public class InvokeCodeJson
{
    /// <summary>
    /// Base for one variable binding. Only the subclass decides the JSON key of ScriptName, and
    /// Value is never serialized.
    /// </summary>
    public abstract class Variable
    {
        [JsonProperty("psname")]
        public string PSName { get; init; } = string.Empty;
        [JsonProperty("type")]
        public string Type { get; init; } = "string";
        [JsonProperty("dir")]
        public string Direction { get; init; } = "In";

        public abstract string ScriptName { get; init; }
        [JsonIgnore]
        public object? Value { get; init; }
    }
    /// <summary>
    /// Gives ScriptName the key "csname" for C# scripts; VBVariable below uses "vbname".
    /// </summary>
    private class CSVariable: Variable
    {
        [JsonProperty("csname")]
        public override string ScriptName { get; init; } = string.Empty;
    }
    private class VBVariable: Variable
    {
        [JsonProperty("vbname")]
        public override string ScriptName { get; init; } = string.Empty;
    }

    /// <summary>
    /// The script code.
    /// </summary>
    [JsonProperty("code")]
    public string Code { get; init; } = string.Empty;

    /// <summary>
    /// The mutable list is hidden from JSON and emitted once through Variables, whose elements
    /// serialize with their runtime subclass's keys.
    /// </summary>
    [JsonIgnore]
    public List<Variable> _Variables { get; } = new();

    [JsonProperty("variables")]
    public IEnumerable<Variable> Variables => _Variables;

    /// <summary>
    /// The externals DLL names that the C# script requires.
    /// </summary>
    [JsonProperty("dlls")]
    public HashSet<string> Dlls { get; } = new();
    /// <summary>
    /// The namespace that the C# script requires.
    /// </summary>
    [JsonProperty("namespaces")]
    public HashSet<string> Namespaces { get; } = new();

    /// <summary>
    /// The language selects the subclass, so the same call yields csname or vbname in the output.
    /// Any other language throws before anything is added.
    /// </summary>
    public void AddVariable(ExpressionLangEm lang, string psName, string scriptName, string direction, string type) 
    {
        Variable variable = lang switch {
            ExpressionLangEm.CS => new CSVariable() { PSName = psName, ScriptName = scriptName, Direction = direction, Type = type },
            ExpressionLangEm.VB => new VBVariable() { PSName = psName, ScriptName = scriptName, Direction = direction, Type = type },
            _ => throw new Exception($"Unknown variable language - '{lang}'."),
        };

        _Variables.Add(variable);
    }
    public InvokeCodeJson Initialize()
    {
        var defaultNamespases = new List<string> {
            "System", "System.Data", "System.Collections", "System.Collections.Generic", "System.Windows.Forms", "System.IO", "System.Text", "System.Linq", "System.Drawing"
        };

        // Existing entries are skipped, and because Namespaces is a set, a repeated call adds
        // nothing new. The method returns the same instance so calls can be chained.
        foreach (var ns in defaultNamespases.Except(Namespaces))
        {
            Namespaces.Add(ns);
        }

        return this;
    }
    public string Serialize()
    {
        string result = JsonConvert.SerializeObject(this);
        // The JSON is HTML-encoded, so quotes become &quot;. A reader must decode it before
        // parsing.
        result = System.Web.HttpUtility.HtmlEncode(result);
        return result;
    }
}
