/*
 * Builds the list of spawnable monsters from EnemyDirector's three difficulty lists, one "Tier N"
 * group per list, sorted by display name. A setup is listed only once, under the first tier that
 * holds it, and only if it has a valid spawn object. Find rebuilds the whole list on every call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace WeaponSpawner;

/// <summary>
/// One monster's spawn setup, as EnemyDirector lists them by difficulty tier.
/// </summary>
internal sealed class Monster
{
    public readonly EnemySetup Setup;
    public readonly string Name;
    public readonly string Group;

    /// <summary>The EnemySetup asset's own name - what a spawn request refers to.</summary>
    public string Key => Setup.name;

    public Monster(EnemySetup setup, string name, string group)
    {
        Setup = setup;
        Name = name;
        Group = group;
    }
}

internal static class Monsters
{
    public static List<Monster> All()
    {
        var monsters = new List<Monster>();
        if (!EnemyDirector.instance) return monsters;

        var tiers = new[]
        {
            EnemyDirector.instance.enemiesDifficulty1,
            EnemyDirector.instance.enemiesDifficulty2,
            EnemyDirector.instance.enemiesDifficulty3,
        };

        var seen = new HashSet<string>();
        for (var tier = 0; tier < tiers.Length; tier++)
        {
            if (tiers[tier] == null) continue;
            var group = $"Tier {tier + 1}";
            // seen.Add is checked last, so a setup rejected for another reason doesn't claim its
            // name. A setup found in tiers 1 and 3 appears only under Tier 1.
            monsters.AddRange(tiers[tier]
                .Where(s => s && s.spawnObjects != null && s.spawnObjects.Any(p => p != null && p.IsValid())
                        && seen.Add(s.name))
                .Select(s => new Monster(s, Name(s), group))
                .OrderBy(m => m.Name));
        }
        return monsters;
    }

    public static Monster Find(string key) => All().FirstOrDefault(m => m.Key == key);

    /// <summary>
    /// A display name built from the enemy names of the setup's spawn objects.
    /// </summary>
    private static string Name(EnemySetup setup)
    {
        var names = setup.spawnObjects.Where(p => p != null && p.IsValid() && p.Prefab)
            .Select(p => p.Prefab.GetComponent<EnemyParent>())
            .Where(e => e && !string.IsNullOrEmpty(e.enemyName))
            .Select(e => e.enemyName)
            .ToList();
        // If no enemy names are found, a leading "Enemy " or "Enemy - " is removed from the asset
        // name. Otherwise repeated names are grouped, so A, A, B becomes "A x2 + B".
        if (names.Count == 0) return Regex.Replace(setup.name, @"^Enemy (- )?", "");
        return string.Join(" + ", names.GroupBy(n => n).Select(g =>
            g.Count() > 1 ? $"{g.Key} x{g.Count()}" : g.Key));
    }
}
