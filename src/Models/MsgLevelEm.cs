/*
 * Ranks message levels from plain text to critical, with ascending numeric values.
 */
namespace DorneVik.Models;

public enum MsgLevelEm
{
    Text = 0,
    Info = 1,
    Warrning = 2,
    Critical = 3
};
