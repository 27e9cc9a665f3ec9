namespace SherpaCoreBase.Models;

/// <summary>
/// The property types that the palette's blocks use.
/// </summary>
public enum PropertyTypeEm
{
    String = 0,
    Variable = 1,
}
