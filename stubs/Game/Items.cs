// Stand-in for the game's item classes and the run's stats that the plugin reads and writes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    public static StatsManager instance;

    public Dictionary<string, Item> itemDictionary = new();

    /// <summary>Instance name to item name, for every item the run has.</summary>
    public Dictionary<string, string> item = new();

    public Dictionary<string, int> itemsPurchased = new();

    /// <summary>The run's stats by name, so they can be written by name.</summary>
    public Dictionary<string, Dictionary<string, int>> dictionaryOfDictionaries = new();

    public StatsManager() => dictionaryOfDictionaries["itemsPurchased"] = itemsPurchased;

    /// <summary>Names an item "item/n" with the first free n. Not inlined, so Harmony can patch it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ItemFetchName(string itemName, ItemAttributes itemAttributes)
    {
        var n = 1;
        while (item.ContainsKey($"{itemName}/{n}")) n++;
        item[itemAttributes.instanceName = $"{itemName}/{n}"] = itemName;
    }

    /// <summary>Drops the item and one purchase of it. Not inlined, so Harmony can patch it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ItemRemove(string instanceName)
    {
        if (item.Remove(instanceName, out var itemName) && itemsPurchased.TryGetValue(itemName, out var count))
            itemsPurchased[itemName] = Math.Max(0, count - 1);
    }
}

public class PunManager : MonoBehaviour
{
    public static PunManager instance;

    public void UpdateStat(string dictionaryName, string key, int value)
        => StatsManager.instance.dictionaryOfDictionaries[dictionaryName][key] = value;
}

public class Item : ScriptableObject
{
    public string itemName;
    public PrefabRef prefab;
    public Quaternion spawnRotationOffset = Quaternion.identity;
    public bool physicalItem = true;
    public bool disabled;
}

public class ItemAttributes : MonoBehaviour
{
    public Item item;
    public string instanceName;

    private void Start() => StatsManager.instance.ItemFetchName(item.name, this);
}

/// <summary>A prefab named by its resource path, where the game loads it from.</summary>
public class PrefabRef
{
    public string ResourcePath;

    public string PrefabName => ResourcePath[(ResourcePath.LastIndexOf('/') + 1)..];

    public GameObject Prefab => Resources.Load<GameObject>(ResourcePath);

    public bool IsValid() => !string.IsNullOrEmpty(ResourcePath);
}
