using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeaponSpawner;

/// <summary>
/// Something other than a game item that can be spawned: it has to come out of one of the game's
/// own prefab pools.
/// </summary>
internal sealed class Spawnable
{
    public readonly SpawnKind Kind;
    public readonly PrefabRef Prefab;
    public readonly string Name;
    public readonly string Group;

    /// <summary>Extra text a spawnable can be found by - the levels a valuable preset belongs to.</summary>
    public string Tags { get; private set; }

    /// <summary>
    /// The resource path is what spawn requests and Find match against.
    /// </summary>
    public string Key => Prefab.ResourcePath;

    public Spawnable(SpawnKind kind, PrefabRef prefab, string name, string group, string tags)
    {
        Kind = kind;
        Prefab = prefab;
        Name = name;
        Group = group;
        Tags = tags;
    }

    /// <summary>
    /// Skips a tag that already appears anywhere in Tags as a substring.
    /// </summary>
    public void AddTag(string tag) { if (!Tags.Contains(tag)) Tags += " " + tag; }
}

internal static class Spawnables
{
    /// <summary>Group names for the valuable preset size lists, in the order they're read.</summary>
    private static readonly string[] SizeOrder = { "tiny", "small", "medium", "big", "wide", "tall", "very tall" };

    /// <summary>
    /// Cosmetic box prefabs by rarity, remembered from whenever ValuableDirector was last available.
    /// </summary>
    private static readonly Dictionary<SemiFunc.Rarity, PrefabRef> cosmeticBoxes = new();

    public static List<Spawnable> All()
    {
        // Cosmetic boxes come first and are listed even without a RunManager.
        var spawnables = CosmeticBoxes().ToList();
        if (!RunManager.instance) return spawnables;

        // Keyed by resource path, so a valuable used by several levels or presets appears once.
        // Its group and size come from the first place it was seen; further levels are only added
        // as tags.
        var valuables = new Dictionary<string, (Spawnable item, int size)>();
        foreach (var level in RunManager.instance.levels.Where(l => l))
        {
            // Uses the narrative name when set, otherwise the asset name without "Level - ".
            var levelName = string.IsNullOrEmpty(level.NarrativeName) ? level.name.Replace("Level - ", "") : level.NarrativeName;
            foreach (var presets in level.ValuablePresets.Where(p => p))
            {
                var lists = new[]
                {
                    presets.tiny, presets.small, presets.medium, presets.big,
                    presets.wide, presets.tall, presets.veryTall,
                };
                for (var size = 0; size < lists.Length; size++)
                {
                    if (lists[size] == null) continue;
                    foreach (var prefab in lists[size].Where(r => r != null && r.IsValid()))
                    {
                        if (valuables.TryGetValue(prefab.ResourcePath, out var existing))
                        {
                            existing.item.AddTag(levelName);
                            continue;
                        }
                        var name = Regex.Replace(prefab.PrefabName, "^Valuable ", "");
                        var group = "Valuables - " + SizeOrder[size];
                        valuables[prefab.ResourcePath] = (new Spawnable(SpawnKind.Valuable, prefab, name, group, levelName), size);
                    }
                }
            }
        }

        // Sorted by size index, then by name, so groups appear in SizeOrder order.
        spawnables.AddRange(valuables.Values
            .OrderBy(v => v.size).ThenBy(v => v.item.Name)
            .Select(v => v.item));
        return spawnables;
    }

    /// <summary>
    /// Rebuilds the list on every lookup, which also refreshes the cosmetic box cache.
    /// </summary>
    public static Spawnable Find(string key) => All().FirstOrDefault(s => s.Key == key);

    private static IEnumerable<Spawnable> CosmeticBoxes()
    {
        // Ask the local game which prefab each rarity uses instead of hard-coding them.
        if (ValuableDirector.instance && ValuableDirector.instance.cosmeticWorldObjectSetups != null)
        {
            foreach (var setup in ValuableDirector.instance.cosmeticWorldObjectSetups)
            {
                if (setup?.prefab != null && setup.prefab.IsValid())
                    cosmeticBoxes[setup.rarity] = setup.prefab;
            }
        }

        // Boxes are listed in the order of the rarity enum's values.
        foreach (var box in cosmeticBoxes.OrderBy(p => p.Key))
        {
            var rarity = box.Key == SemiFunc.Rarity.Ultra ? "Ultra rare" : box.Key.ToString();
            yield return new(SpawnKind.Cosmetic, box.Value, $"{rarity} cosmetic box", "Cosmetic boxes", "cosmetic");
        }
    }
}
