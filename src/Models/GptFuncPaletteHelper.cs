/*
 * Builds one function object per palette block through a caller-supplied factory, skipping blocks
 * the filter rejects. Items in the "DerivedBlocks" toolbox group are passed as the second
 * argument, with the block they derive from as the first. All others are passed with null as the
 * second argument.
 */
using System.Linq.Expressions;
using Helpers;

namespace DorneVik.Models;

public static class GptFuncPaletteHelper {
    public static IEnumerable<TChatGPTFunction> GetFuncs<TChatGPTFunction>(
        BlocksPalette blocksPalette, in Func<ToolboxItemSettings, ToolboxItemSettings?, TChatGPTFunction> createGptFun) where TChatGPTFunction : GptFunc {

        List<TChatGPTFunction> functions = new();
        
        var blocksGroups 
            = blocksPalette.AllKeys
                .Select(k => blocksPalette[k])
                .GroupBy(b => b.ToolboxSettings.Key);

        foreach (var group in blocksGroups) {
            if (group.Key == "DerivedBlocks") {
                foreach (ToolboxItemSettings derivedItem in group) {
                    if (!itemsFilter(derivedItem)) { continue; }
                    // DerivedFrom is asserted through ClassShould.True before it is used as a
                    // palette key.
                    Expression<Func<bool>> exprAssert = () => derivedItem.DerivedFrom != null;
                    ClassShould.True(ref exprAssert);
                    ToolboxItemSettings item = blocksPalette[derivedItem.DerivedFrom!];
                    functions.Add(createGptFun(item, derivedItem));
                }
            }
            else {
                foreach (var item in group) {
                    if (!itemsFilter(item)) { continue; }
                    functions.Add(createGptFun(item, null));
                }
            }
        }

        return functions;
    }

    /// <summary>
    /// For derived blocks, this is applied to the derived item, not to its base.
    /// </summary>
    private static readonly Predicate<ToolboxItemSettings> itemsFilter
        = item => 
            (item.PathStyle is null || item.PathStyle.Contains("Rectangle")) 
            && item.ProtoName != "Ignore" 
            && item.ToolboxSettings.Name != "Main Blocks";
}
