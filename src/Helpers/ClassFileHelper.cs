namespace Helpers;

public static class ClassFileHelper
{
    /// <summary>
    /// The folder of the running program.
    /// </summary>
    public static string ExeFolder => AppContext.BaseDirectory;
}
