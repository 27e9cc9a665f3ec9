/*
 * Builds a list of function objects from a blocks palette through a factory the caller supplies.
 * Every palette entry is grouped by its toolbox key and checked against one shared filter. Entries
 * in the "DerivedBlocks" group are passed to the factory together with the entry they derive from.
 * All other entries are passed with null as the second argument.
 */
using Helpers;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography;
using DorneVik.Models;
using DorneVik;
using static Helpers.ClassShould;

namespace DorneVik.Models;

public static class ClassGptFuncPaletteHelper
{
    /// <summary>
    /// Keeps an item when its PathStyle is null or contains "Rectangle", its ProtoName is not
    /// "Ignore" and its toolbox is not named "Main Blocks". A null PathStyle passes because the ?.
    /// result is null, and null != false is true.
    /// </summary>
    private static readonly Predicate<ToolboxItemSettings> ItemsFilter =
        (item) =>
            item.PathStyle?.Contains("Rectangle") != false 
            && item.ProtoName != "Ignore"
            && item.ToolboxSettings.Name != "Main Blocks";

    public static IEnumerable<TChatGPTFunction> GetFuncs<TChatGPTFunction>(ClassBlocksPalette blocksPalette,
        in Func<ToolboxItemSettings,ToolboxItemSettings, TChatGPTFunction> createGptFun)
        where TChatGPTFunction : GptFunc
    {
        var funcList = new List<TChatGPTFunction>();
        foreach (var items in blocksPalette.AllKeys.Select(k => blocksPalette[k])
                     .GroupBy((b) => b.ToolboxSettings.Key))
        {
            if (items.Key == "DerivedBlocks")
            {
                foreach (ToolboxItemSettings derivedItem in items)
                {
                    if (ItemsFilter(derivedItem))
                    {
                        // DerivedFrom must be set here, because the next line uses it as the
                        // palette key for the base item.
                        True(() => derivedItem.DerivedFrom != null);
                        ToolboxItemSettings orginalItem = blocksPalette[derivedItem.DerivedFrom!];
                        funcList.Add(createGptFun(orginalItem,derivedItem));
                    }
                }
            }
            else
            {
                foreach (ToolboxItemSettings itemSetting in items)
                {
                    if (ItemsFilter(itemSetting))
                    {
                        funcList.Add(createGptFun(itemSetting,null));
                    }
                }
            }
        }
            
        // The list is fully built before it is returned, so the factory runs for every kept item
        // on each call rather than lazily.
        return funcList;
    }
}
