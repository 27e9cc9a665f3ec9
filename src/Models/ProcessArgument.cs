/*
 * Holds one process argument as fixed name, direction, type and expression values, and
 * Newtonsoft.Json writes Direction as its enum member name rather than a number.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace DorneVik.Models;

public record ProcessArgument
{
    public ProcessArgument(in string name, in ProcessArgumentDirectionEm direction, in string type, in string expression)
    {
        Name = name;
        Direction = direction;
        Type = type;
        Expression = expression;
    }

    public string Name { get; }
    
    [JsonConverter(typeof(StringEnumConverter))]
    public ProcessArgumentDirectionEm Direction { get; }
    
    public string Type { get; }
    
    public string Expression { get; }
}
