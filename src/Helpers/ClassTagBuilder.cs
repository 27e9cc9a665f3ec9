using System.Globalization;
using System.Reflection;
using System.Text;

namespace Helpers;

/// <summary>
/// Builds one XML element: its attributes in the order they are added, then its inner markup.
/// </summary>
public class ClassTagBuilder(string tagName)
{
    private static readonly ClassAttributeEncoder DefaultEncoder = new();

    private readonly List<(string Name, string? Value)> Attributes = new();

    public string InnerHtml { get; set; } = string.Empty;

    public void AddAttribute(string name, string? value) => AddAttribute(name, value, DefaultEncoder);

    public void AddAttribute(string name, string? value, ClassAttributeEncoder encoder) => Attributes.Add((name, encoder.Encode(value)));

    public override string ToString() => ToString(TagRenderMode.Default);

    public string ToString(TagRenderMode renderMode)
    {
        var sb = new StringBuilder("<").Append(tagName);
        foreach (var (name, value) in Attributes)
        {
            sb.Append($" {name}=\"{value}\"");
        }

        return string.IsNullOrEmpty(InnerHtml) && renderMode != TagRenderMode.StartEndTag
            ? sb.Append(" />").ToString()
            : sb.Append('>').Append(InnerHtml).Append("</").Append(tagName).Append('>').ToString();
    }

    /// <summary>
    /// A tag named after the object's type, with one attribute for each public property that is
    /// marked with <see cref="TheAttribute"/>. Values are written in the invariant culture.
    /// </summary>
    public static ClassTagBuilder CreateFor(object obj)
    {
        Type type = obj.GetType();
        var builder = new ClassTagBuilder(type.Name);
        var markedProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => (Property: p, Mark: p.GetCustomAttribute<TheAttribute>()))
            .Where(x => x.Mark is not null)
            .OrderBy(x => x.Mark!.Order);
        foreach (var (property, mark) in markedProperties)
        {
            object? value = property.GetValue(obj);
            if (value is null && !mark!.IncludeInSerialization)
            {
                continue;
            }

            var encoder = mark!.Encoder is null ? DefaultEncoder : (ClassAttributeEncoder)Activator.CreateInstance(mark.Encoder)!;
            builder.AddAttribute(property.Name, Convert.ToString(value, CultureInfo.InvariantCulture), encoder);
        }

        return builder;
    }
}
