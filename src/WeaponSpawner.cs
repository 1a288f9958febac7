using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace WeaponSpawner;

/// <summary>
/// The plugin the host loads. Its settings and logger are static, so that the patches and the
/// host's handler, which are static too, can read them.
/// </summary>
[BepInPlugin(Guid, "WeaponSpawner", "1.0.0")]
public class WeaponSpawner : BaseUnityPlugin
{
    private const string Guid = "WeaponSpawner";

    internal static ConfigEntry<bool> keepItems;
    internal static ConfigEntry<bool> allowClients;
    internal static ConfigEntry<float> cooldown;
    internal static ConfigEntry<bool> uncapCosmeticBoxes;
    internal static new ManualLogSource Logger;

    private void Awake()
    {
        Logger = base.Logger;
        keepItems = Config.Bind("General", "KeepItems", true, "Keep spawned items between levels");
        allowClients = Config.Bind("General", "AllowClients", true, "Let other players in the room spawn things");
        cooldown = Config.Bind("General", "Cooldown", 3f, "Seconds between one player's spawns");
        uncapCosmeticBoxes = Config.Bind("General", "UncapCosmeticBoxes", false, "Extract cosmetic boxes past the game's cap");
        new Harmony(Guid).PatchAll(typeof(WeaponSpawner).Assembly);
        Net.Listen();
    }

    /// <summary>Only a level, the shop or the arena has a world to spawn things in.</summary>
    public static bool InGame() => SemiFunc.RunIsLevel() || SemiFunc.RunIsShop() || SemiFunc.RunIsArena();

    public static string DisplayName(Item item)
        => string.IsNullOrEmpty(item.itemName) ? Regex.Replace(item.name, "^Item ", "") : item.itemName;
}
