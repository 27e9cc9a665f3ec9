/*
 * Describes a named diagram variable whose value is held as text, together with a type name from a
 * fixed set. Create derives that type name and text from the runtime type of the value. When no
 * value is passed, it uses the default of the given TypeInfo. Types holds the names and the
 * .NET-to-name mapping. TypeInfo pairs a .NET type with that name and a language-specific alias.
 * ToXml renders the record and adds Direction only when it is known.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization.Json;
using System.Security;
using Helpers;
using Newtonsoft.Json;

#endregion

namespace DorneVik.Models
{
  public record DiagramProperty(
     [property: TheAttribute(null, int.MaxValue)] string Name,
     [property: TheAttribute(null, int.MaxValue)] string Type,
     [property: TheAttribute(null, int.MaxValue)] bool IsGlobal,
     [property: TheAttribute(null, int.MaxValue)] string DefaultValue,
     [property: TheAttribute(null, int.MaxValue)] string Value,
     ParamDirectionEm Direction = ParamDirectionEm.Unknown) : IXmlable
  {
    public record TypeInfo
    {
      public TypeInfo(Type type, string name)
      {
        Type = type;
        Name = name;
      }

      /// <summary>
      /// Name comes from the mapping in Types; for example, typeof(int) gives "Number".
      /// </summary>
      public TypeInfo(Type type)
      {
        Type = type;
        Name = Types.GetSherpaName(in type);
      }

      public Type Type { get; }

      public string Name { get; }

      /// <summary>
      /// The alias is looked up by the short type name, such as "Int32". Every language other than
      /// CSharp gets the VB alias.
      /// </summary>
      public string GetArgType(ExpressionLangEm lang)
      {
        var typeName = Type.Name;
        return lang != ExpressionLangEm.CSharp
          ? ClassHelper.GetVbAliasOfNetType(typeName)
          : ClassHelper.GetCsAliasOfNetType(typeName);
      }
    }

    public static class Types
    {
      #region Constants and Fields

      public const string Number = "Number",
        Logical = "Logical",
        Text = "Text",
        DateTime = "DateTime",
        Money = "Money",
        List = "List",
        Hashtable = "Hashtable",
        DataTable = "DataTable",
        Object = "Object",
        Password = "SecureString",
        Dictionary = "Dictionary";

      #endregion

      #region Static Methods

      /// <summary>
      /// A string gets an empty string rather than null. Every other type is built by its
      /// parameterless constructor, which gives the zero value for value types, for example 0 for
      /// int.
      /// </summary>
      public static object GetDefaultValue(in Type type)
      {
        return type.Name switch
        {
          "String" => String.Empty,
          _        => Activator.CreateInstance(type)
        };
      }

      /// <summary>
      /// Types are compared exactly, so long, DateTime or a DataTable subclass fall through to
      /// Object. Only IList itself and closed List&lt;T&gt; types map to List.
      /// </summary>
      public static string GetSherpaName(in Type type)
      {
        if (type == typeof(string)) return Text;
        if (type == typeof(int)) return Number;
        if (type == typeof(double)) return Number;
        if (type == typeof(float)) return Number;
        if (type == typeof(decimal)) return Money;
        if (type == typeof(bool)) return Logical;
        if (type == typeof(DataTable)) return DataTable;
        if (type == typeof(Hashtable)) return Hashtable;
        if (type == typeof(IList)) return List;
        if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return List;
        return Object;
      }

      #endregion
    }

    public static DiagramProperty Create(in string name, object value = null, 
      in TypeInfo varType = null, in bool isGlobal = false, in ParamDirectionEm direction = ParamDirectionEm.Unknown,
      int waitForExitDTSerializerMillisecs = 40000)
    {
      // At least one of value and varType must be supplied.
      ClassShould.False(value == null && varType == null,
        new ArgumentNullException("value and Type"));

      // A null value whose type is not Object is replaced by that type's default. A new DataTable
      // also takes the property name as its table name.
      if (value == null && varType?.Name != Types.Object)
      {
        value = Types.GetDefaultValue(varType.Type);
        if (value is DataTable dataTable)
        {
          dataTable.TableName = name;
        }
      }

      // The first matching case wins. double, float and decimal use the dot number format, so 1.5
      // becomes "1.5" in any culture. A long matches none of the numeric cases and is
      // binary-serialized as Object. A string typed as TimeSpan is stored raw as Object. Other
      // strings that are already quoted have their inner quotes doubled before serializing, so
      // "a"b" becomes "a""b". A SecureString is always wrapped in quotes with its inner quotes
      // doubled. A null value of Object type stores empty text.
      var (type_, value_) = value switch
      {
        int or uint or byte or sbyte or short or ushort => 
          (Types.Number, value.ToString()),
        bool => (Types.Logical, value.ToString()),
        double => (Types.Number, ((double) value).ToString(ClassHelper.DotNumberFormatInfo)),
        float => (Types.Number, ((float) value).ToString(ClassHelper.DotNumberFormatInfo)),
        decimal => (Types.Money, ((decimal) value).ToString(ClassHelper.DotNumberFormatInfo)),
        DateTime => (Types.DateTime, ((DateTime) value).ToString("yyyy.MM.dd H:mm:ss")),
        string when varType?.Type == typeof(TimeSpan) => (Types.Object, value?.ToString() ?? ""),
        string => 
        (Types.Text, ClassBinarySerializer.Serialize(value?.ToString() switch
          {
            null => "\"\"",
            { } q when q.IsWrapedByQuotes() => 
              q.UnwrapQuotes().Replace("\"", "\"\"").WrapWithQuotes(),
            { } q => q,
          })),
        Hashtable => 
          (Types.Hashtable, ClassBinarySerializer.Serialize(value)),
        IList => 
          (Types.List, ClassBinarySerializer.Serialize(value)),
        DataTable dt => 
          (Types.DataTable, ClassBinarySerializer.Serialize(dt)), 
        SecureString secureString =>
          (Types.Password, secureString.toString() is {} password ? 
          password.IsWrapedByQuotes() ? password.UnwrapQuotes().Replace("\"", "\"\"").WrapWithQuotes() :
            password.Replace("\"", "\"\"").WrapWithQuotes() : "\"\"" ),
        Dictionary<object, object> dic =>
          (Types.Dictionary, ClassBinarySerializer.Serialize(value)),
        _ when value == null && varType?.Name == Types.Object => (Types.Object, ""),
        not null => (Types.Object, ClassBinarySerializer.Serialize(value)),
        _ => throw new ArgumentNullException(nameof(value))
      };
      // The one computed text serves as both DefaultValue and Value.
      return new DiagramProperty(name, type_, isGlobal, value_, value_, direction);
    }

    public string ToXml(TagRenderMode renderMode = TagRenderMode.Default)
    {
      var instance = ClassTagBuilder.CreateFor(this); 
      // Direction is written only when it is not Unknown.
      if(Direction != ParamDirectionEm.Unknown) instance.AddAttribute(nameof(Direction), Direction.ToString());
      return instance.ToString(renderMode);
    }
  }
}
