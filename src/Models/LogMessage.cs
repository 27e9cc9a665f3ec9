/*
 * Formats a connector log entry as one line, leaving out the level for Info, an empty place and a
 * None stage.
 */
namespace DorneVik.Models;

/// <summary>
/// Connector execution log message.
/// </summary>
public record LogMessage(
    MsgLevelEm Level,
    string Place,
    string Message,
    StageEm Stage)
{
    /// <summary>
    /// Example: Warning, "Load", "no data", None gives "Warning: Load: no data".
    /// </summary>
    public string ToText()
    {
        var name = Level == MsgLevelEm.Info ? "" : $"{Level}: ";
        var place = string.IsNullOrEmpty(Place) ? "" : Place + ": ";
        var stage = Stage == StageEm.None ? "" : $" ({Stage})";
        return $"{name}{place}{Message}{stage}";
    }
}
