// Stand-in for BepInEx, the loader that runs plugins inside the game: the plugin attribute and
// base class.
using System;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version) { }
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().Name);

    protected ManualLogSource Logger { get; }

    public ConfigFile Config { get; } = new();
}
