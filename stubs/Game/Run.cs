// Stand-in for the game's run, levels, valuables and cosmetic boxes that the plugin reads.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class SemiFunc
{
    public enum Rarity { Common, Uncommon, Rare, Ultra }

    public static bool RunIsLevel() => RunManager.instance && RunManager.instance.levels.Contains(RunManager.instance.levelCurrent);

    public static bool RunIsShop() => RunManager.instance && RunManager.instance.levelCurrent is { } level && level == RunManager.instance.levelShop;

    public static bool RunIsArena() => RunManager.instance && RunManager.instance.levelCurrent is { } level && level == RunManager.instance.levelArena;

    public static List<LevelPoint> LevelPointsGetAll() => Object.FindObjectsOfType<LevelPoint>().ToList();
}

public class RunManager : MonoBehaviour
{
    public static RunManager instance;

    public List<Level> levels = new();
    public Level levelCurrent;
    public Level levelShop;
    public Level levelArena;

    /// <summary>How many cosmetic boxes the run lets be extracted, and how many have been.</summary>
    public int cosmeticBoxCap = 1;
    public int cosmeticBoxesExtracted;
}

public class Level : ScriptableObject
{
    public string NarrativeName;
    public List<LevelValuables> ValuablePresets = new();
}

public class LevelValuables : ScriptableObject
{
    public List<PrefabRef> tiny = new(), small = new(), medium = new(), big = new(), wide = new(), tall = new(), veryTall = new();
}

public class LevelPoint : MonoBehaviour { }

public class ValuableObject : MonoBehaviour
{
    public float valueMin = 100, valueMax = 1000;
    public float dollarValue;

    public void DollarValueSetLogic() => dollarValue = Random.Range(valueMin, valueMax);
}

public class ValuableDirector : MonoBehaviour
{
    public enum CosmeticWorldObjectDebug { Off, On }

    public static ValuableDirector instance;

    public CosmeticWorldObjectDebug cosmeticWorldObjectDebug;
    public List<CosmeticWorldObjectSetup> cosmeticWorldObjectSetups = new();
}

public class CosmeticWorldObjectSetup
{
    public SemiFunc.Rarity rarity;
    public PrefabRef prefab;
}

public class CosmeticWorldObject : MonoBehaviour
{
    public bool extracted;

    /// <summary>
    /// Counts only while the run's cap is not reached, or in the director's debug mode. Not
    /// inlined, so Harmony can patch it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExtractRPC()
    {
        var run = RunManager.instance;
        if (run.cosmeticBoxesExtracted >= run.cosmeticBoxCap
            && ValuableDirector.instance.cosmeticWorldObjectDebug != ValuableDirector.CosmeticWorldObjectDebug.On)
            return;
        run.cosmeticBoxesExtracted++;
        extracted = true;
    }
}
