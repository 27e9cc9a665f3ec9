using System.Collections.ObjectModel;

namespace DorneVik.Models;

/// <summary>
/// Records compare by value; the creator dedupes these settings with Distinct.
/// </summary>
public record ToolboxSettings(
    string Key = null,
    string Name = null,
    string ProtoName = null,
    string ToolboxGridType = null,
    string AliasDescription = null,
    string Caption = null,
    string Version = null,
    ReadOnlyDictionary<string, ToolboxItemSettings> ToolboxItemSettingsDic = null,
    bool useDisplayName = false);
