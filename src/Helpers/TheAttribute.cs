namespace Helpers;

/// <summary>
/// Marks a member that <see cref="ClassTagBuilder.CreateFor"/> writes as an XML attribute. The
/// encoder type is the value's encoder; a null member is left out unless includeInSerialization is
/// set; attributes are written by order, ties in declaration order.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class TheAttribute : Attribute
{
    public TheAttribute(Type? encoder = null, bool includeInSerialization = false)
    {
        Encoder = encoder;
        IncludeInSerialization = includeInSerialization;
    }

    public TheAttribute(Type? encoder, int order)
    {
        Encoder = encoder;
        Order = order;
    }

    public Type? Encoder { get; }
    public bool IncludeInSerialization { get; }
    public int Order { get; }
}

/// <summary>
/// The same mark as <see cref="TheAttribute"/>, with an optional encoder type.
/// </summary>
public class TagAttribute(Type? encoder = null) : TheAttribute(encoder);
