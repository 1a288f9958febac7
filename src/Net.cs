using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace WeaponSpawner;

/// <summary>
/// The plugin's two Photon events: 181 takes a spawn request { kind, key, position } to the host,
/// and 182 takes the host's { ok, message } reply back to the player who asked.
/// </summary>
internal static class Net
{
    private const byte Request = 181;
    public const byte Reply = 182;

    public static int LocalActor => PhotonNetwork.LocalPlayer.ActorNumber;

    /// <summary>Offline mode counts as being in a room too, so it is ruled out here.</summary>
    public static bool Multiplayer => PhotonNetwork.InRoom && !PhotonNetwork.OfflineMode;

    /// <summary>
    /// Offline there is nobody else to send to, so the event is received here at once.
    /// </summary>
    public static void ToActor(int actor, byte code, object[] content)
    {
        if (!Multiplayer)
        {
            Receive(code, LocalActor, content);
            return;
        }
        PhotonNetwork.RaiseEvent(code, content, new RaiseEventOptions { TargetActors = new[] { actor } }, SendOptions.SendReliable);
    }

    public static void Listen()
        => PhotonNetwork.NetworkingClient.EventReceived += e => Receive(e.Code, e.Sender, e.CustomData as object[]);

    /// <summary>
    /// Every event in the room comes through here, so other codes are ignored. Only the host
    /// spawns.
    /// </summary>
    private static void Receive(byte code, int sender, object[] content)
    {
        if (code == Request && PhotonNetwork.IsMasterClient)
            HostSpawner.Handle(sender, (SpawnKind)(int)content[0], (string)content[1], (Vector3)content[2]);
        else if (code == Reply && (bool)content[0])
            WeaponSpawner.Logger.LogInfo(content[1]);
        else if (code == Reply)
            WeaponSpawner.Logger.LogWarning(content[1]);
    }
}
