// Does the host's part, since the game can't be had here: builds a small world from the
// stand-ins, loads the plugin as BepInEx does, and hands it requests as players in the room send
// them. Player 1 is the host and reads its replies in the plugin's log; player 2's are printed as
// Photon would deliver them.
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using WeaponSpawner;
using static System.Console;

World.Build();
var plugin = new GameObject("BepInEx").AddComponent<WeaponSpawner.WeaponSpawner>();

Request(1, SpawnKind.Item, "Item Sword", new Vector3(1, 0, 1));
Request(2, SpawnKind.Valuable, "Valuables/Valuable Vase", new Vector3(2, 0, 2));
Request(1, SpawnKind.Cosmetic, "Cosmetics/Cosmetic Box Ultra", new Vector3(3, 0, 3));
Request(1, SpawnKind.Monster, "Enemy Gnomes", new Vector3(9, 0, 0));
Request(2, SpawnKind.Item, "Item Sword", new Vector3(4, 0, 4));
Request(1, SpawnKind.Item, "Item Bow", new Vector3(5, 0, 5));
Request(1, SpawnKind.RemoveMonsters, "", default);
Request(1, SpawnKind.ResetKept, "", default);

var run = RunManager.instance;
run.cosmeticBoxesExtracted = run.cosmeticBoxCap;
plugin.Config.Bind("General", "UncapCosmeticBoxes", false, "").Value = true;
var box = Object.FindObjectsOfType<CosmeticWorldObject>().Single();
box.ExtractRPC();
WriteLine($"Cosmetic box past the cap of {run.cosmeticBoxCap} extracted: {box.extracted}; "
    + $"debug mode back to {ValuableDirector.instance.cosmeticWorldObjectDebug}");

void Request(int actor, SpawnKind kind, string key, Vector3 position)
{
    WriteLine($"Player {actor} asks: {kind} {key}");
    var content = new object[] { (int)kind, key, position };
    PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 181, Sender = actor, CustomData = content });
    Time.NextFrame();
    foreach (var (to, reply) in PhotonNetwork.SentToOthers)
        WriteLine($"  to player {to}: {string.Join(", ", (object[])reply.CustomData)}");
    PhotonNetwork.SentToOthers.Clear();
}
