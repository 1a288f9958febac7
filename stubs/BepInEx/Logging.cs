// Stand-in for BepInEx's log: each line goes to the console.
using System;

namespace BepInEx.Logging;

public sealed class ManualLogSource
{
    private readonly string source;

    public ManualLogSource(string source) => this.source = source;

    public void LogInfo(object data) => Write("Info   ", data);

    public void LogWarning(object data) => Write("Warning", data);

    private void Write(string level, object data) => Console.WriteLine($"[{level}:{source}] {data}");
}
