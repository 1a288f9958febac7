// Stand-in for Photon PUN's room: no server, only this machine's player. Events for other actors
// are kept in SentToOthers, as each of them would receive it.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun;

public static class PhotonNetwork
{
    public static bool InRoom;
    public static bool OfflineMode;
    public static bool IsMasterClient;

    public static Player LocalPlayer { get; } = new();

    public static LoadBalancingClient NetworkingClient { get; } = new();

    public static readonly List<(int Actor, EventData Event)> SentToOthers = new();

    /// <summary>Outside a room nothing is sent.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
    {
        if (!InRoom) return false;
        foreach (var actor in raiseEventOptions.TargetActors)
        {
            var photonEvent = new EventData { Code = eventCode, Sender = LocalPlayer.ActorNumber, CustomData = eventContent };
            if (actor == LocalPlayer.ActorNumber) NetworkingClient.OnEvent(photonEvent);
            else SentToOthers.Add((actor, photonEvent));
        }
        return true;
    }

    public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        => Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);

    public static void Destroy(GameObject targetGo) => Object.Destroy(targetGo);
}
