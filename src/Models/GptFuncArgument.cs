/*
 * Describes one argument of such a function, built from a Property. CreateFrom decides whether the
 * property becomes an argument at all and what type text it shows. The constructor derives the
 * argument name and an optional match pattern from ProtoName, and ToText gives the form used
 * inside a function signature.
 */
using System.Text.RegularExpressions;
using SherpaCoreBase.Models;
using Helpers;

namespace DorneVik.Models;

public class GptFuncArgument
{
    /// <remarks>
    /// Pattern for parsing the function argument from the Chat GPT response.
    /// </remarks>
    private static readonly Regex ArgRegex
        = new(@"\[(?<type>.+)\]\s+\$(?<name>.+)", RegexOptions.Compiled);

    /// <summary>
    /// Falls back to the raw Type when ValueType is blank. Otherwise localized type words are
    /// swapped for English ones and a slash becomes " or ", so "A/B" reads "A or B". Longer phrases
    /// are replaced before their shorter prefixes, so the longer phrase is converted whole rather
    /// than partly.
    /// </summary>
    private static string GetValueType(in Property prop)
    {
        if (string.IsNullOrWhiteSpace(prop.ValueType))
        {
            return prop.Type;
        }
        else
        {
            string valueType = prop.ValueType
                .Replace("Текст", "String")
                .Replace("Число", "Number")
                .Replace("число", "Number")
                .Replace("Массив", "Array")
                .Replace("Дата и время", "DateTime")
                .Replace("Любой тип данных", "Object")
                .Replace("Любой тип", "Object")
                .Replace("Список объектов", "List of Objects")
                .Replace("Список", "List")
                .Replace("Словарь", "Dictionary")
                .Replace("Календарь", "Calendar")
                .Replace("Таблица Данных", "DataTable")
                .Replace("Таблица данных", "DataTable")
                .Replace("/", " or ");
            return valueType;
        }
    }

    private GptFuncArgument(
        in Property prop,
        string valueType,
        in bool isOut)
    {
        FuncArgGptRx = null;
        PropertyName = prop.Name;

        if (string.IsNullOrWhiteSpace(prop.ProtoName))
        {
            FuncArgName = PropertyName;
        }
        else
        {
            // ProtoName has the form "name" or "name|||pattern". Empty pieces are dropped, so
            // "x|||" counts as one part, and zero parts or more than two raise an exception.
            string[] parts = prop.ProtoName.Split(
                "|||",
                StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                FuncArgName = parts[0].Trim();
                // The pattern is anchored at both ends and case-insensitive, so it must match a
                // whole value, not just part of one.
                FuncArgGptRx = new Regex(
                    "^" + parts[1].Trim() + "$",
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }
            else if (parts.Length == 1)
            {
                FuncArgName = parts[0].Trim();
            }
            else
            {
                throw new Exception(
                    $"The '{prop.ProtoName}' is wrong {nameof(prop.ProtoName)} for the '{PropertyName}' property.");
            }
        }

        FuncArgName = FuncArgName.toCsName();
        ValueType = valueType;
        // A blank Type leaves the enum default instead of attempting a parse.
        Type = string.IsNullOrWhiteSpace(prop.Type)
            ? default
            : ClassEnumTools.ToEnum<PropertyTypeEm>(prop.Type, false);
        IsOut = isOut;
    }

    public static GptFuncArgument? CreateFrom(
        in Property prop,
        bool includeOptional = false)
    {
        bool isOut = false;
        string valueType = "";

        // Output properties must be of type Variable; they become out arguments with an empty
        // ValueType, since ToText prints them as [ref]. Other properties are kept only when
        // optional ones are requested, when they are required, or when they carry a ProtoName.
        // Anything else yields null and is skipped by the caller.
        if (prop.CatalogName == "Output")
        {
            ClassShould.True(prop.Type == "Variable", null);
            isOut = true;
        }
        else if (includeOptional || prop.CatalogName == "Required" || prop.ProtoName is not null)
        {
            valueType = GetValueType(in prop);
        }
        else
        {
            return null;
        }

        return new (in prop, valueType, in isOut);
    }

    public string PropertyName
    {
        get;
    }
    public string FuncArgName
    {
        get;
    }
    public Regex? FuncArgGptRx
    {
        get;
    }
    public string ValueType
    {
        get;
    }
    public PropertyTypeEm Type
    {
        get;
    }
    public bool IsOut
    {
        get;
    }

    /// <summary>
    /// Example: FuncArgName "count" with ValueType "Number" gives "[Number] $count", while an out
    /// argument gives "[ref] $count".
    /// </summary>
    public string ToText()
        => IsOut
            ? $"[ref] ${FuncArgName}"
            : $"[{ValueType}] ${FuncArgName}";
}
