/*
 * Turns an object into Base64 text: BinaryFormatter writes it into a memory stream, whose bytes
 * are then encoded.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace Helpers;

public static class ClassBinarySerializer
{
    /// <summary>
    /// Base64 of the object's <see cref="BinaryFormatter"/> bytes.
    /// </summary>
    public static string Serialize(object value)
    {
        using var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
        new BinaryFormatter().Serialize(stream, value);
#pragma warning restore SYSLIB0011
        return Convert.ToBase64String(stream.ToArray());
    }
}
