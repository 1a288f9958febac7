// Stand-in for the game's enemy classes that the plugin reads and moves.
using System.Collections.Generic;
using UnityEngine;

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;

    public List<EnemySetup> enemiesDifficulty1 = new(), enemiesDifficulty2 = new(), enemiesDifficulty3 = new();
    public List<EnemyParent> enemiesSpawned = new();
}

public class EnemySetup : ScriptableObject
{
    public List<PrefabRef> spawnObjects = new();
}

public class EnemyParent : MonoBehaviour
{
    public string enemyName;
    public bool SetupDone;
    public bool firstSpawnPointUsed;

    private void Awake() => EnemyDirector.instance.enemiesSpawned.Add(this);
}

public class Enemy : MonoBehaviour
{
    public void EnemyTeleported(Vector3 position) => transform.position = position;
}

public static class EnemyFloaterHalloweenState
{
    /// <summary>The stand-in has no Halloween state, so there is no extra spawn data.</summary>
    public static object[] SpawnData(PrefabRef prefab) => null;
}
