using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace WeaponSpawner;

/// <summary>
/// Keeps spawned items between the game's own level transitions.
/// </summary>
/// <remarks>
/// A kept item is counted in StatsManager.itemsPurchased, and its instance name is recorded in a
/// stats dictionary of its own so that the kept items can be removed again with Reset.
/// itemsBought is not touched.
/// </remarks>
[HarmonyPatch]
internal static class KeptItems
{
    /// <summary>
    /// Key in dictionaryOfDictionaries. Names stored under an earlier key would no longer be found.
    /// </summary>
    private const string StatName = "weaponSpawnerKept";

    /// <summary>
    /// Items spawned but not yet named by the game. The ItemFetchName postfix moves them into
    /// Names.
    /// </summary>
    private static readonly HashSet<ItemAttributes> pending = new();

    /// <summary>Instance names of kept items, created the first time it's asked for.</summary>
    private static Dictionary<string, int> Names
    {
        get
        {
            if (!StatsManager.instance) return null;
            var all = StatsManager.instance.dictionaryOfDictionaries;
            if (!all.TryGetValue(StatName, out var names))
                all[StatName] = names = new Dictionary<string, int>();
            return names;
        }
    }

    /// <summary>
    /// Only names whose item still exists in StatsManager.item are counted.
    /// </summary>
    public static int Count
        => Names?.Count(n => StatsManager.instance.item.ContainsKey(n.Key)) ?? 0;

    public static void Keep(GameObject obj, Item item)
    {
        // Nothing is kept while the setting is off, for non-physical items, or in the shop or
        // arena.
        if (!WeaponSpawner.keepItems.Value || !item.physicalItem
            || SemiFunc.RunIsShop() || SemiFunc.RunIsArena())
            return;
        if (!obj || !obj.TryGetComponent(out ItemAttributes attributes))
            return;

        pending.Add(attributes);

        // Adds one purchase per kept item, written through PunManager.UpdateStat.
        var count = StatsManager.instance.itemsPurchased.GetValueOrDefault(item.name, 0) + 1;
        PunManager.instance.UpdateStat("itemsPurchased", item.name, count);
    }

    /// <summary>Removes every kept item from the run's stats and forgets them.</summary>
    public static int Reset()
    {
        var names = Names;
        if (names == null) return 0;

        var removed = 0;
        // Iterates over a copy because ItemRemove runs the Removed postfix, which deletes from
        // this same dictionary.
        foreach (var name in names.Keys.ToList())
        {
            if (!StatsManager.instance.item.ContainsKey(name)) continue;
            StatsManager.instance.ItemRemove(name);
            removed++;
        }
        // Also drops names whose items were already gone.
        names.Clear();
        pending.Clear();
        return removed;
    }

    // Records a kept item's instance name once the game has named it.
    [HarmonyPatch(typeof(StatsManager), nameof(StatsManager.ItemFetchName))]
    [HarmonyPostfix]
    private static void Named(ItemAttributes itemAttributes)
    {
        // Only items spawned through Keep are recorded, and Remove makes each one count once.
        if (!itemAttributes || !pending.Remove(itemAttributes)
            || string.IsNullOrEmpty(itemAttributes.instanceName))
            return;

        var names = Names;
        // The value is only a marker; only the keys are ever read.
        if (names != null) names[itemAttributes.instanceName] = 1;
    }

    // Forgets an item once the game removes it from its stats.
    [HarmonyPatch(typeof(StatsManager), nameof(StatsManager.ItemRemove))]
    [HarmonyPostfix]
    private static void Removed(string instanceName)
    {
        if (instanceName != null) Names?.Remove(instanceName);
    }
}
