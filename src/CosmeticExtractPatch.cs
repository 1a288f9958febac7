using HarmonyLib;
using UnityEngine;

namespace WeaponSpawner;

/// <summary>
/// Lifts the cosmetic box cap when a box is extracted.
/// </summary>
/// <remarks>
/// While the setting is on, ExtractRPC runs with the director's cosmetic debug mode switched on,
/// and the previous mode is put back afterwards.
/// </remarks>
[HarmonyPatch(typeof(CosmeticWorldObject), nameof(CosmeticWorldObject.ExtractRPC))]
internal static class CosmeticExtractPatch
{
    /// <summary>
    /// A null state means the mode was not changed, and the Finalizer then leaves it alone.
    /// </summary>
    private static void Prefix(out ValuableDirector.CosmeticWorldObjectDebug? __state)
    {
        __state = null;
        if (!WeaponSpawner.uncapCosmeticBoxes.Value || !ValuableDirector.instance) return;

        __state = ValuableDirector.instance.cosmeticWorldObjectDebug;
        ValuableDirector.instance.cosmeticWorldObjectDebug = ValuableDirector.CosmeticWorldObjectDebug.On;
    }

    /// <summary>
    /// A finalizer rather than a postfix, so the previous mode is put back even if ExtractRPC
    /// throws.
    /// </summary>
    private static void Finalizer(ValuableDirector.CosmeticWorldObjectDebug? __state)
    {
        if (__state.HasValue && ValuableDirector.instance)
            ValuableDirector.instance.cosmeticWorldObjectDebug = __state.Value;
    }
}
