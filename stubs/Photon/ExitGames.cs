// Stand-in for Photon's event types.
namespace ExitGames.Client.Photon;

public sealed class EventData
{
    public byte Code;
    public int Sender;
    public object CustomData;
}

public struct SendOptions
{
    public static readonly SendOptions SendReliable = new();
}
