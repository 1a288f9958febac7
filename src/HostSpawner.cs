/*
 * Serves spawn requests from any actor in the room. Handle runs Check, handles the two maintenance
 * kinds (resetting kept items and removing monsters), then applies a per-sender cooldown and
 * passes the request to the item, monster or pool-spawnable spawner. Every path ends in exactly
 * one Reply to the requester. The lastSpawn and spawnedMonsters collections are static state kept
 * across calls, and all objects are created through Instantiate so that spawning works both
 * offline and in a Photon room.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

namespace WeaponSpawner;

// Runs only on the host, in response to a request from anywhere in the room.
internal static class HostSpawner
{
    public static void Handle(int sender, SpawnKind kind, string key, Vector3 position)
    {
        var block = Check(sender, kind);
        if (block != null)
        {
            Reply(sender, false, block);
            return;
        }

        // The maintenance kinds are handled before the cooldown, so they are never rate limited
        // and never update lastSpawn.
        if (kind == SpawnKind.ResetKept)
        {
            var removed = KeptItems.Reset();
            Reply(sender, true, removed == 0 ? "No spawned items to reset" : $"Reset {removed} spawned item(s). They won't come back next level");
            return;
        }

        if (kind == SpawnKind.RemoveMonsters)
        {
            Reply(sender, true, $"Removed {RemoveMonsters()} monster(s)");
            return;
        }

        // The local actor skips the cooldown, and a sender with no entry counts as having spawned
        // at -999. For example, with a cooldown of 2 and a last spawn at 10.0, a request at 11.5
        // is refused (1.5 < 2) and one at 12.0 is accepted.
        if (sender != Net.LocalActor && Time.time - lastSpawn.GetValueOrDefault(sender, -999f) < WeaponSpawner.cooldown.Value)
        {
            Reply(sender, false, "Slow down a bit");
            return;
        }

        string error;
        var name = kind switch
        {
            SpawnKind.Item => SpawnItem(key, position, out error),
            SpawnKind.Monster => SpawnMonster(key, position, out error),
            _ => SpawnSpawnable(kind, key, position, out error),
        };
        if (name == null)
        {
            Reply(sender, false, error);
            return;
        }

        // The time is stored only after a successful spawn, so a failed request doesn't start the
        // cooldown.
        lastSpawn[sender] = Time.time;
        WeaponSpawner.Logger.LogInfo($"Spawned {key} for player {sender}");
        Reply(sender, true, "Spawned " + name);
    }

    /// <summary>
    /// Returns the rejection text, or null if the request may continue. The permission check comes
    /// first, so a blocked client gets that message even outside a game.
    /// </summary>
    private static string Check(int sender, SpawnKind kind)
    {
        if (sender != Net.LocalActor && !WeaponSpawner.allowClients.Value)
            return "The host has turned off spawning for other players";
        if (!WeaponSpawner.InGame())
            return "Can't do that right now";
        if (kind == SpawnKind.Monster && !SemiFunc.RunIsLevel())
            return "Monsters can only be spawned in a level";
        return null;
    }

    private static void Reply(int sender, bool ok, string message)
        => Net.ToActor(sender, Net.Reply, new object[] { ok, message });

    private static string SpawnItem(string key, Vector3 position, out string error)
    {
        error = null;
        // A missing key, a destroyed Item reference and a disabled item all give the same error.
        if (!StatsManager.instance.itemDictionary.TryGetValue(key, out var item) || !item || item.disabled)
        {
            error = "Unknown item " + key;
            return null;
        }
        KeptItems.Keep(Instantiate(item.prefab, position, item.spawnRotationOffset), item);
        return WeaponSpawner.DisplayName(item);
    }

    private static string SpawnSpawnable(SpawnKind kind, string key, Vector3 position, out string error)
    {
        error = null;
        var spawnable = Spawnables.Find(key);
        // A key that exists but belongs to another kind is refused just like a missing one.
        if (spawnable == null || spawnable.Kind != kind)
        {
            error = "The host's game doesn't have that one";
            return null;
        }

        var instance = Instantiate(spawnable.Prefab, position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        // Give a valuable its dollar value right away.
        if (instance && instance.TryGetComponent<ValuableObject>(out var valuable))
            valuable.DollarValueSetLogic();

        return spawnable.Name;
    }

    /// Spawns one copy of a monster's spawn group at the level point nearest `position`.
    private static string SpawnMonster(string key, Vector3 position, out string error)
    {
        error = null;
        var monster = Monsters.Find(key);
        if (monster == null)
        {
            error = "The host's game doesn't have that monster";
            return null;
        }

        // Chooses the nearest level point that hasn't been destroyed, by straight-line distance.
        // An empty list gives null and the error below.
        var point = SemiFunc.LevelPointsGetAll()
            .Where(p => p)
            .OrderBy(p => Vector3.Distance(p.transform.position, position))
            .FirstOrDefault();
        if (!point)
        {
            error = "No spot to put a monster here";
            return null;
        }

        var where = point.transform.position;
        // Drop entries for monsters that have since been destroyed.
        spawnedMonsters.RemoveAll(m => !m);
        // Each valid entry is spawned at the same point, so a group setup produces several
        // monsters.
        foreach (var entry in monster.Setup.spawnObjects.Where(p => p != null && p.IsValid()))
        {
            var instance = Instantiate(entry, where, Quaternion.identity, EnemyFloaterHalloweenState.SpawnData(entry));
            if (instance && instance.TryGetComponent<EnemyParent>(out var parent))
            {
                // Mark it as already set up and placed.
                parent.SetupDone = true;
                parent.firstSpawnPointUsed = true;
                instance.GetComponentInChildren<Enemy>()?.EnemyTeleported(where);
                // Only instances with an EnemyParent are tracked, so only those can be removed
                // later.
                spawnedMonsters.Add(parent);
            }
        }
        return monster.Name;
    }

    private static readonly Dictionary<int, float> lastSpawn = new();
    private static readonly List<EnemyParent> spawnedMonsters = new();

    /// Despawns every monster this mod has spawned.
    private static int RemoveMonsters()
    {
        var removed = 0;
        // Entries that were destroyed some other way are skipped and not counted. The list is
        // cleared either way.
        foreach (var monster in spawnedMonsters.Where(m => m))
        {
            if (EnemyDirector.instance) EnemyDirector.instance.enemiesSpawned.Remove(monster);
            if (Net.Multiplayer) PhotonNetwork.Destroy(monster.gameObject);
            else Object.Destroy(monster.gameObject);
            removed++;
        }
        spawnedMonsters.Clear();
        return removed;
    }

    /// <summary>
    /// Offline, the prefab object is instantiated directly. In a room, it becomes a Photon room
    /// object loaded from ResourcePath in group 0, with the optional data attached.
    /// </summary>
    private static GameObject Instantiate(PrefabRef prefab, Vector3 position, Quaternion rotation, object[] data = null)
    {
        if (!Net.Multiplayer)
            return Object.Instantiate(prefab.Prefab, position, rotation);
        return PhotonNetwork.InstantiateRoomObject(prefab.ResourcePath, position, rotation, 0, data);
    }
}
