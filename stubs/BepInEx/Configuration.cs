// Stand-in for BepInEx's settings: entries kept in memory, with no file behind them.
using System.Collections.Generic;

namespace BepInEx.Configuration;

public sealed class ConfigFile
{
    private readonly Dictionary<(string, string), object> entries = new();

    /// <summary>Binding a key that is already bound gives that same entry.</summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        if (!entries.TryGetValue((section, key), out var entry))
            entries[(section, key)] = entry = new ConfigEntry<T> { Value = defaultValue };
        return (ConfigEntry<T>)entry;
    }
}

public sealed class ConfigEntry<T>
{
    public T Value { get; set; }
}
