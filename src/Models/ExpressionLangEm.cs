namespace DorneVik.Models;

/// <summary>
/// CSharp is another name for CS.
/// </summary>
public enum ExpressionLangEm
{
    VB = 0,
    CS = 1,
    CSharp = CS,
}
