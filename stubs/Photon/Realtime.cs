// Stand-in for Photon's client side: the local player and the stream of incoming events.
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime;

public sealed class RaiseEventOptions
{
    public int[] TargetActors;
}

public sealed class Player
{
    public int ActorNumber;
}

public sealed class LoadBalancingClient
{
    public event Action<EventData> EventReceived;

    /// <summary>Where an event arriving from the room comes in.</summary>
    public void OnEvent(EventData photonEvent) => EventReceived?.Invoke(photonEvent);
}
