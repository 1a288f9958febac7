// The host's game in small, built from the stand-ins: what the game would have loaded when the
// host is in a level. The tests build the same world.
using Photon.Pun;
using UnityEngine;

namespace Example;

public static class World
{
    /// <summary>
    /// Build assigns a new GameObject to each manager's static instance, so calling it again throws
    /// away all earlier state. The order matters: StatsManager must exist before AddItem writes to
    /// its itemDictionary, and ValuableDirector must exist before AddBox adds to its setups.
    /// </summary>
    public static void Build()
    {
        StatsManager.instance = new GameObject("Stats").AddComponent<StatsManager>();
        PunManager.instance = new GameObject("Pun").AddComponent<PunManager>();
        AddItem("Item Sword", "Sword", true);
        // This item has a null itemName and is not a physical item, unlike the sword.
        AddItem("Item Health Upgrade", null, false);

        // The one vase prefab goes into both levels' presets: Manor's small list and Station's
        // medium list.
        var vase = Prefab<ValuableObject>("Valuables/Valuable Vase", out _);
        var manor = new Level { name = "Level - Manor" };
        manor.ValuablePresets.Add(new LevelValuables { tiny = { Prefab<ValuableObject>("Valuables/Valuable Ring", out _) }, small = { vase } });
        // Only the station gets a NarrativeName; the manor keeps just its object name.
        var station = new Level { name = "Level - Station", NarrativeName = "Ice Station" };
        station.ValuablePresets.Add(new LevelValuables { small = { Prefab<ValuableObject>("Valuables/Valuable Clock", out _) }, medium = { vase } });
        RunManager.instance = new GameObject("Run").AddComponent<RunManager>();
        RunManager.instance.levels.AddRange(new[] { manor, station });
        RunManager.instance.levelCurrent = manor;
        // The shop and arena are separate Level objects and are not added to the levels list.
        RunManager.instance.levelShop = new Level { name = "Level - Shop" };
        RunManager.instance.levelArena = new Level { name = "Level - Arena" };

        ValuableDirector.instance = new GameObject("Valuables").AddComponent<ValuableDirector>();
        AddBox(SemiFunc.Rarity.Common);
        AddBox(SemiFunc.Rarity.Ultra);

        // The duck setup is put into both difficulty lists.
        var duck = Setup("Enemy - Duck", "Duck");
        var director = EnemyDirector.instance = new GameObject("Enemies").AddComponent<EnemyDirector>();
        // Shadow is given one empty enemy name, so its single spawn object stays unnamed.
        director.enemiesDifficulty1.AddRange(new[] { Setup("Enemy - Shadow", ""), duck });
        // The gnome setup has four spawn objects: three named Gnome and one named Bird.
        director.enemiesDifficulty2.AddRange(new[] { duck, Setup("Enemy Gnomes", "Gnome", "Gnome", "Gnome", "Bird") });
        // Two level points, at x = 0 and x = 10, give monster spawns a place to go.
        new GameObject("Point A").AddComponent<LevelPoint>().transform.position = new Vector3(0, 0, 0);
        new GameObject("Point B").AddComponent<LevelPoint>().transform.position = new Vector3(10, 0, 0);

        // These settings make the local player the master client of an online room, with actor
        // number 1. Clearing SentToOthers drops any events sent before this point.
        PhotonNetwork.InRoom = true;
        PhotonNetwork.OfflineMode = false;
        PhotonNetwork.IsMasterClient = true;
        PhotonNetwork.LocalPlayer.ActorNumber = 1;
        PhotonNetwork.SentToOthers.Clear();
    }

    /// <summary>
    /// The dictionary key is the object name, such as "Item Sword", not itemName, and a repeated
    /// name overwrites the earlier entry. The prefab path is "Items/" plus that name.
    /// </summary>
    private static void AddItem(string name, string itemName, bool physical)
    {
        var item = new Item { name = name, itemName = itemName, physicalItem = physical };
        item.prefab = Prefab<ItemAttributes>("Items/" + name, out var attributes);
        // The prefab's ItemAttributes points back to the item it belongs to.
        attributes.item = item;
        StatsManager.instance.itemDictionary[name] = item;
    }

    /// <summary>
    /// The path is built from the enum name, so Rarity.Ultra gives "Cosmetics/Cosmetic Box Ultra".
    /// </summary>
    private static void AddBox(SemiFunc.Rarity rarity)
        => ValuableDirector.instance.cosmeticWorldObjectSetups.Add(new CosmeticWorldObjectSetup
        {
            rarity = rarity,
            prefab = Prefab<CosmeticWorldObject>($"Cosmetics/Cosmetic Box {rarity}", out _),
        });

    /// <summary>A setup with one spawn object for each enemy name; an empty name leaves it unnamed.</summary>
    private static EnemySetup Setup(string name, params string[] enemies)
    {
        var setup = new EnemySetup { name = name };
        for (var i = 0; i < enemies.Length; i++)
        {
            // Each spawn object gets a path from the setup name and its index; "Enemy Gnomes"
            // gives paths 0 to 3 under "Enemies/Enemy Gnomes/".
            setup.spawnObjects.Add(Prefab<EnemyParent>($"Enemies/{name}/{i}", out var parent));
            parent.enemyName = enemies[i];
            parent.gameObject.AddComponent<Enemy>();
        }
        return setup;
    }

    /// <summary>
    /// Registers a GameObject under the path, adds a T component to it, and hands that component
    /// back through out so the caller can set it up. The returned PrefabRef carries only the path.
    /// </summary>
    private static PrefabRef Prefab<T>(string path, out T component) where T : Component, new()
    {
        component = Resources.Add(path).AddComponent<T>();
        return new PrefabRef { ResourcePath = path };
    }
}
