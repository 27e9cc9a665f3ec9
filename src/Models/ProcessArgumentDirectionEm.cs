namespace DorneVik.Models;

/// <summary>
/// A default or unset value reads as In, which is zero.
/// </summary>
public enum ProcessArgumentDirectionEm
{
    /// <summary>
    /// Specifies this elements data should be considered to be incomming to the process relative to itself.
    /// </summary>
    In  = 0,

    /// <summary>
    /// Specifies this elements data should be considered to be outgoing from the process relative to itself.
    /// </summary>
    Out = 1,
}
