/*
 * Numbers the Convert, Link and Arrange stages; None is the zero default.
 */
namespace DorneVik.Models;

public enum StageEm
{
    None = 0,
    Convert = 1,
    Link = 2,
    Arrange = 3,
}
