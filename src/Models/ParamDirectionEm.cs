namespace DorneVik.Models;

/// <summary>
/// Unknown, the default, is not written.
/// </summary>
public enum ParamDirectionEm
{
    Unknown = 0,
    In = 1,
    Out = 2,
}
