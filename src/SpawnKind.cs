namespace WeaponSpawner;

/// <summary>
/// What a spawn request asks for. It travels as an int in the request, so the order is part of
/// the protocol between players.
/// </summary>
public enum SpawnKind
{
    Item,
    Valuable,
    Cosmetic,
    Monster,
    ResetKept,
    RemoveMonsters,
}
