/*
 * Runs the WeaponSpawner plugin from start to end. Each test sends a spawn request as a network
 * event from a chosen actor and moves one frame ahead. It then reads the answer: for a client,
 * from the reply sent back to that actor; for the host, actor 1, from the last line written to the
 * console. Assertions then check the objects placed in the scene and the state of the managers.
 * The plugin and the console capture are set up once, while the world and the three config values
 * are reset before every test.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using WeaponSpawner;
using Xunit;
using Object = UnityEngine.Object;
using Plugin = WeaponSpawner.WeaponSpawner;

namespace Tests;

/// <summary>
/// Goes through the plugin as the host joins it. The stand-ins are global state, so the tests
/// share one class and run one at a time; each builds the example's world anew, and each client
/// uses its own actor number so that no cooldown carries over.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// All tests share this log, and Ask clears it before each request so that only that request's
    /// output is read.
    /// </summary>
    private static readonly StringWriter log = new();

    static PluginTests()
    {
        // The console must be redirected before the plugin is created, so that everything it
        // writes lands in the log.
        Console.SetOut(log);
        new GameObject("BepInEx").AddComponent<Plugin>();
    }

    public PluginTests()
    {
        World.Build();
        // The chained assignment sets both values to true. Tests that change a config value rely
        // on this constructor to put it back.
        Plugin.keepItems.Value = Plugin.allowClients.Value = true;
        Plugin.uncapCosmeticBoxes.Value = false;
    }

    /// <summary>Sends a request as that actor's event arrives, and reads the reply as they get it.</summary>
    private static (bool ok, string message) Ask(int actor, SpawnKind kind, string key = "", Vector3 position = default)
    {
        log.GetStringBuilder().Clear();
        PhotonNetwork.SentToOthers.Clear();
        // The payload order is kind as an int, then the key, then the position. When a test leaves
        // them out, the key is "" and the position is zero.
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 181, Sender = actor, CustomData = new object[] { (int)kind, key, position } });
        // The answer is only read after one frame has passed.
        Time.NextFrame();
        if (actor != 1)
        {
            // Single fails unless exactly one event was sent to this actor.
            var reply = (object[])PhotonNetwork.SentToOthers.Single(e => e.Actor == actor).Event.CustomData;
            return ((bool)reply[0], (string)reply[1]);
        }
        // The host answers itself through the log. A last line starting with "[Info" counts as
        // success, and the message is the text after the first "] ".
        var line = log.ToString().TrimEnd().Split('\n').Last();
        return (line.StartsWith("[Info"), line[(line.IndexOf("] ") + 2)..].TrimEnd());
    }

    /// <summary>
    /// Single fails if no component, or more than one, sits at exactly this position, so every test
    /// places its spawns at its own positions.
    /// </summary>
    private static T At<T>(Vector3 position) where T : Component
        => Object.FindObjectsOfType<T>().Single(c => c.transform.position == position);

    [Fact]
    public void ClientSpawnsItemAtPosition()
    {
        Assert.Equal((true, "Spawned Sword"), Ask(2, SpawnKind.Item, "Item Sword", new(1, 0, 1)));
        Assert.NotNull(At<ItemAttributes>(new(1, 0, 1)));
    }

    [Fact]
    public void SpawnedItemIsKeptOnceNamed()
    {
        Ask(1, SpawnKind.Item, "Item Sword", new(2, 0, 2));
        Assert.Equal(1, StatsManager.instance.itemsPurchased["Item Sword"]);
        Assert.Contains(At<ItemAttributes>(new(2, 0, 2)).instanceName, StatsManager.instance.dictionaryOfDictionaries["weaponSpawnerKept"].Keys);
    }

    [Fact]
    public void ResetRemovesKeptItemsAndTheirPurchases()
    {
        Ask(1, SpawnKind.Item, "Item Sword", new(3, 0, 3));
        Ask(1, SpawnKind.Item, "Item Sword", new(3, 0, 4));
        Assert.Equal((true, "Reset 2 spawned item(s). They won't come back next level"), Ask(1, SpawnKind.ResetKept));
        Assert.Empty(StatsManager.instance.item);
        Assert.Equal(0, StatsManager.instance.itemsPurchased["Item Sword"]);
    }

    [Fact]
    public void ValuableGetsItsDollarValue()
    {
        Assert.Equal((true, "Spawned Vase"), Ask(3, SpawnKind.Valuable, "Valuables/Valuable Vase", new(4, 0, 4)));
        Assert.True(At<ValuableObject>(new(4, 0, 4)).dollarValue >= 100);
    }

    [Fact]
    public void CosmeticBoxIsNamedByRarity()
        => Assert.Equal((true, "Spawned Ultra rare cosmetic box"), Ask(1, SpawnKind.Cosmetic, "Cosmetics/Cosmetic Box Ultra", new(5, 0, 5)));

    [Fact]
    public void MonsterGoesToNearestLevelPoint()
    {
        // The request point (8,0,0) is 2 from Point B and 8 from Point A, so all four spawns end
        // up at (10,0,0).
        Assert.Equal((true, "Spawned Gnome x3 + Bird"), Ask(4, SpawnKind.Monster, "Enemy Gnomes", new(8, 0, 0)));
        var spawned = EnemyDirector.instance.enemiesSpawned;
        Assert.Equal(4, spawned.Count);
        Assert.All(spawned, e => Assert.True(e.SetupDone && e.firstSpawnPointUsed && e.transform.position == new Vector3(10, 0, 0)));
    }

    [Fact]
    public void RemoveMonstersDestroysThoseSpawned()
    {
        // Removing first makes sure the list is empty, so Single below finds only the duck.
        Ask(1, SpawnKind.RemoveMonsters);
        Ask(1, SpawnKind.Monster, "Enemy - Duck", new(1, 0, 0));
        var duck = EnemyDirector.instance.enemiesSpawned.Single();
        Assert.Equal((true, "Removed 1 monster(s)"), Ask(1, SpawnKind.RemoveMonsters));
        // A destroyed Unity object converts to false.
        Assert.False(duck);
        Assert.Empty(EnemyDirector.instance.enemiesSpawned);
    }

    [Fact]
    public void UncappedBoxIsExtractedPastTheCap()
    {
        Plugin.uncapCosmeticBoxes.Value = true;
        // Setting the count equal to the cap means the box would normally be over the limit.
        RunManager.instance.cosmeticBoxesExtracted = RunManager.instance.cosmeticBoxCap;
        Ask(1, SpawnKind.Cosmetic, "Cosmetics/Cosmetic Box Common", new(7, 0, 7));
        var box = At<CosmeticWorldObject>(new(7, 0, 7));
        box.ExtractRPC();
        Assert.True(box.extracted);
        Assert.Equal(ValuableDirector.CosmeticWorldObjectDebug.Off, ValuableDirector.instance.cosmeticWorldObjectDebug);
    }

    [Fact]
    public void SingleplayerSpawnsDirectlyAndAnswersLocally()
    {
        // In offline mode the host answers locally, and nothing goes out to others.
        PhotonNetwork.OfflineMode = true;
        Assert.Equal((true, "Spawned Sword"), Ask(1, SpawnKind.Item, "Item Sword", new(6, 0, 6)));
        Assert.NotNull(At<ItemAttributes>(new(6, 0, 6)));
        Assert.Empty(PhotonNetwork.SentToOthers);
    }

    [Fact]
    public void RefusalsComeInCheckOrder()
    {
        RunManager.instance.levelCurrent = null;
        Plugin.allowClients.Value = false;
        // The client-permission check comes before the level check, so actor 5 is refused for
        // permission while the host, actor 1, is then refused because there is no current level.
        Assert.Equal((false, "The host has turned off spawning for other players"), Ask(5, SpawnKind.Item, "Item Sword"));
        Assert.Equal((false, "Can't do that right now"), Ask(1, SpawnKind.Item, "Item Sword"));
        RunManager.instance.levelCurrent = RunManager.instance.levelShop;
        Assert.Equal((false, "Monsters can only be spawned in a level"), Ask(1, SpawnKind.Monster, "Enemy - Duck"));
    }

    [Fact]
    public void CooldownThrottlesClientsAfterASuccessOnly()
    {
        // A failed request starts no cooldown. After a success, actor 6 is refused right away,
        // while the host is never throttled.
        Assert.Equal((false, "Unknown item Item Bow"), Ask(6, SpawnKind.Item, "Item Bow"));
        Assert.True(Ask(6, SpawnKind.Item, "Item Sword").ok);
        Assert.Equal((false, "Slow down a bit"), Ask(6, SpawnKind.Item, "Item Sword"));
        Assert.True(Ask(1, SpawnKind.Item, "Item Sword").ok);
        Assert.True(Ask(1, SpawnKind.Item, "Item Sword").ok);
    }

    [Fact]
    public void RefusedSpawns()
    {
        // A disabled item is reported as unknown, just like a missing one.
        StatsManager.instance.itemDictionary["Item Sword"].disabled = true;
        Assert.Equal((false, "Unknown item Item Sword"), Ask(1, SpawnKind.Item, "Item Sword"));
        // A cosmetic box path asked for as a valuable is refused.
        Assert.Equal((false, "The host's game doesn't have that one"), Ask(1, SpawnKind.Valuable, "Cosmetics/Cosmetic Box Ultra"));
        Assert.Equal((false, "The host's game doesn't have that monster"), Ask(1, SpawnKind.Monster, "Enemy Bat"));
        foreach (var point in Object.FindObjectsOfType<LevelPoint>()) Object.Destroy(point.gameObject);
        Assert.Equal((false, "No spot to put a monster here"), Ask(1, SpawnKind.Monster, "Enemy - Duck"));
    }

    [Fact]
    public void KeepLeavesSomeSpawnsAlone()
    {
        // Neither the health upgrade, nor a sword spawned with keepItems off, nor swords in the
        // shop or arena end up in itemsPurchased.
        Ask(1, SpawnKind.Item, "Item Health Upgrade");
        Plugin.keepItems.Value = false;
        Ask(1, SpawnKind.Item, "Item Sword");
        Plugin.keepItems.Value = true;
        foreach (var level in new[] { RunManager.instance.levelShop, RunManager.instance.levelArena })
        {
            RunManager.instance.levelCurrent = level;
            Assert.True(Ask(1, SpawnKind.Item, "Item Sword").ok);
        }
        Assert.Empty(StatsManager.instance.itemsPurchased);
    }

    [Fact]
    public void ResetSkipsItemsAlreadyGone()
    {
        Assert.Equal((true, "No spawned items to reset"), Ask(1, SpawnKind.ResetKept));
        Ask(1, SpawnKind.Item, "Item Sword");
        // Emptying the item list makes the kept sword already gone, so reset finds nothing but
        // still empties the kept dictionary.
        StatsManager.instance.item.Clear();
        Assert.Equal((true, "No spawned items to reset"), Ask(1, SpawnKind.ResetKept));
        Assert.Empty(StatsManager.instance.dictionaryOfDictionaries["weaponSpawnerKept"]);
    }

    [Fact]
    public void SpawnablesListValuablesOnceBySizeThenName()
    {
        // The vase is listed once, under its smallest size, with both levels as tags. Tiny comes
        // before small, and within a size the names are sorted, so Clock comes before Vase.
        var valuables = Spawnables.All().Where(s => s.Kind == SpawnKind.Valuable).Select(s => (s.Name, s.Group, s.Tags));
        Assert.Equal(new[]
        {
            ("Ring", "Valuables - tiny", "Manor"),
            ("Clock", "Valuables - small", "Ice Station"),
            ("Vase", "Valuables - small", "Manor Ice Station"),
        }, valuables);
    }

    /// <summary>
    /// The duck, in both tiers, is listed only under Tier 1. Within a tier the names are sorted.
    /// </summary>
    [Fact]
    public void MonstersListTiersInOrderEachSetupOnce()
        => Assert.Equal(new[] { ("Duck", "Tier 1"), ("Shadow", "Tier 1"), ("Gnome x3 + Bird", "Tier 2") },
            Monsters.All().Select(m => (m.Name, m.Group)));

    [Fact]
    public void ExtractPatchPutsModeBackWhenExtractionThrows()
    {
        Plugin.uncapCosmeticBoxes.Value = true;
        // With no RunManager, ExtractRPC throws, and the test checks that the debug mode still
        // goes back to Off.
        RunManager.instance = null;
        var box = new GameObject("Box").AddComponent<CosmeticWorldObject>();
        Assert.Throws<NullReferenceException>(box.ExtractRPC);
        Assert.Equal(ValuableDirector.CosmeticWorldObjectDebug.Off, ValuableDirector.instance.cosmeticWorldObjectDebug);
    }
}
