using DorneVik;

namespace DorneVik.Tests;

/// <summary>
/// The shipped palette, and palettes written to a new temporary folder for one test.
/// </summary>
public static class Palettes
{
    public static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "Toolbox");

    public static readonly ClassBlocksPalette Palette = new(Shipped);

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "dornevik-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Copies a shipped file into a new folder under each given name; returns the folder.
    /// </summary>
    public static string CopyShipped(string shippedFile, params string[] names)
    {
        string folder = NewFolder();
        foreach (string name in names)
        {
            File.Copy(Path.Combine(Shipped, shippedFile), Path.Combine(folder, name));
        }
        return folder;
    }

    /// <summary>
    /// A one-group palette file holding one block with the given properties and connectors.
    /// </summary>
    public static string WriteBlock(string folder, string internalName, string properties, string connectors)
    {
        File.WriteAllText(Path.Combine(folder, "Test.xaml"), $"""
            <ResourceDictionary xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml" xmlns:core="clr-namespace:Core">
              <core:ToolboxSettings x:Key="Test" Name="Test">
                <core:ToolboxItemSettings InternalName="{internalName}">
                  <core:ToolboxItemSettings.Properties><core:PropertiesCollection>{properties}</core:PropertiesCollection></core:ToolboxItemSettings.Properties>
                  <core:ToolboxItemSettings.ConnectorsSettings><core:ConnectorsSettingsCollection>{connectors}</core:ConnectorsSettingsCollection></core:ToolboxItemSettings.ConnectorsSettings>
                  <core:ToolboxItemSettings.Code><x:String /></core:ToolboxItemSettings.Code>
                </core:ToolboxItemSettings>
              </core:ToolboxSettings>
            </ResourceDictionary>
            """);
        return folder;
    }
}
