/*
 * Wraps Guid.NewGuid, so each call returns a new identifier.
 */
namespace Helpers;

public static class ClassMyGuid
{
    public static Guid NewGuid() => Guid.NewGuid();
}
