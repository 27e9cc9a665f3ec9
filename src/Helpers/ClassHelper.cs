using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Helpers;

public static class ClassHelper
{
    /// <summary>
    /// Number format with '.' as the decimal separator.
    /// </summary>
    public static readonly NumberFormatInfo DotNumberFormatInfo = new() { NumberDecimalSeparator = "." };

    /// <summary>
    /// .NET type names (<see cref="Type.Name"/>) with their VB and C# aliases.
    /// </summary>
    private static readonly Dictionary<string, (string Vb, string Cs)> TypeAliases = new()
    {
        ["Boolean"] = ("Boolean", "bool"),
        ["Byte"] = ("Byte", "byte"),
        ["SByte"] = ("SByte", "sbyte"),
        ["Char"] = ("Char", "char"),
        ["Int16"] = ("Short", "short"),
        ["UInt16"] = ("UShort", "ushort"),
        ["Int32"] = ("Integer", "int"),
        ["UInt32"] = ("UInteger", "uint"),
        ["Int64"] = ("Long", "long"),
        ["UInt64"] = ("ULong", "ulong"),
        ["Single"] = ("Single", "float"),
        ["Double"] = ("Double", "double"),
        ["Decimal"] = ("Decimal", "decimal"),
        ["String"] = ("String", "string"),
        ["Object"] = ("Object", "object"),
        ["DateTime"] = ("Date", "DateTime"),
    };

    public static string GetVbAliasOfNetType(string typeName) => TypeAliases.TryGetValue(typeName, out var alias) ? alias.Vb : typeName;

    public static string GetCsAliasOfNetType(string typeName) => TypeAliases.TryGetValue(typeName, out var alias) ? alias.Cs : typeName;

    /// <summary>
    /// Kills every running process that the predicate accepts.
    /// </summary>
    public static void KillProcesses(in Predicate<Process> predicate)
    {
        foreach (Process process in Process.GetProcesses())
        {
            if (predicate(process))
            {
                process.Kill();
            }
        }
    }

    /// <summary>
    /// Sets each public property with a setter whose name is a key of the dictionary, converting
    /// the value to the property's type; other keys are ignored. Returns the same object.
    /// </summary>
    public static T InitProperties<T>(this T obj, in IDictionary<string, object> attributes) where T : class
    {
        foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.CanWrite && attributes.TryGetValue(property.Name, out object? value))
            {
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(obj, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
        }

        return obj;
    }

    /// <summary>
    /// Inserts the item at its sorted place in a list that the comparer keeps sorted.
    /// </summary>
    public static void AddSorted<T>(this List<T> list, in T item, IComparer<T> comparer)
    {
        int index = list.BinarySearch(item, comparer);
        list.Insert(index < 0 ? ~index : index, item);
    }
}
