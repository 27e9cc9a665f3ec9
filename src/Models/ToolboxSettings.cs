/*
 * Holds one toolbox's settings and its item dictionary as an immutable record. Equality is
 * redefined so the dictionary counts as equal when its entries match. The hash leaves the
 * dictionary out.
 */
using System.Collections.ObjectModel;

namespace DorneVik.Models;

/// <summary>
/// Records compare by value, the blocks dictionary by its entries; the creator dedupes these
/// settings with Distinct.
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
    bool useDisplayName = false)
{
    /// <summary>
    /// Because of the EqualityContract check, a derived record never equals a base instance. Two
    /// null dictionaries are equal, but one null is not. Otherwise the counts must match and every
    /// key must map to an equal value, in any order.
    /// </summary>
    public virtual bool Equals(ToolboxSettings other) => other is not null && EqualityContract == other.EqualityContract
        && (Key, Name, ProtoName, ToolboxGridType, AliasDescription, Caption, Version, useDisplayName)
            == (other.Key, other.Name, other.ProtoName, other.ToolboxGridType, other.AliasDescription, other.Caption, other.Version, other.useDisplayName)
        && (ToolboxItemSettingsDic is null || other.ToolboxItemSettingsDic is null
            ? ToolboxItemSettingsDic == other.ToolboxItemSettingsDic
            : ToolboxItemSettingsDic.Count == other.ToolboxItemSettingsDic.Count
              && ToolboxItemSettingsDic.All(kv => other.ToolboxItemSettingsDic.TryGetValue(kv.Key, out var item) && Equals(kv.Value, item)));

    /// <summary>
    /// Leaving the dictionary out keeps the hash consistent with Equals. Records that differ only
    /// in their entries hash the same, and Equals tells them apart.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Key, Name, ProtoName, ToolboxGridType, AliasDescription, Caption, Version, useDisplayName);
}
