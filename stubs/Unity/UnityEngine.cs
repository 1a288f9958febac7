// Stand-in for Unity's engine, which can't be had here: only the members that the plugin, the
// example and the tests call, with just the state they need to work for real.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    private bool destroyed;

    /// <summary>As in Unity, a destroyed object tests false, and so does a component of one.</summary>
    public static implicit operator bool(Object obj) => obj is not null && obj.Alive;

    protected virtual bool Alive => !destroyed;

    /// <summary>Copies a GameObject and its components into the scene, where each copy wakes.</summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name + "(Clone)");
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach (var component in original.components)
            copy.Attach((Component)component.MemberwiseClone());
        return copy;
    }

    public static void Destroy(Object obj) => obj.destroyed = true;

    public static T[] FindObjectsOfType<T>() where T : Component
        => GameObject.scene.Where(g => g).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> scene = new();
    internal readonly List<Component> components = new();
    private readonly bool inScene;

    public Transform transform { get; } = new();

    public GameObject(string name) : this(name, true) { }

    /// <summary>A prefab is an asset outside the scene: its components neither wake nor start.</summary>
    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        this.inScene = inScene;
        if (inScene) scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        if (inScene && component is MonoBehaviour behaviour) behaviour.Wake();
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

    /// <summary>The stand-in has no hierarchy, so this looks at the object itself.</summary>
    public T GetComponentInChildren<T>() => GetComponent<T>();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    protected override bool Alive => base.Alive && gameObject;
}

public class MonoBehaviour : Component
{
    private static readonly List<MonoBehaviour> starting = new();

    /// <summary>Awake runs at once; Start waits for the next frame.</summary>
    internal void Wake()
    {
        Send("Awake");
        starting.Add(this);
    }

    internal static void StartPending()
    {
        var now = starting.ToList();
        starting.Clear();
        foreach (var behaviour in now.Where(b => b)) behaviour.Send("Start");
    }

    private void Send(string message)
        => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class ScriptableObject : Object { }

public sealed class Transform
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
}

/// <summary>The game's prefabs by resource path.</summary>
public static class Resources
{
    private static readonly Dictionary<string, GameObject> prefabs = new();

    /// <summary>Stand-in only: makes an empty prefab under the path, named by its last part.</summary>
    public static GameObject Add(string path) => prefabs[path] = new GameObject(path[(path.LastIndexOf('/') + 1)..], false);

    public static T Load<T>(string path) where T : Object => prefabs.GetValueOrDefault(path) as T;
}

public record struct Vector3(float x, float y, float z)
{
    public static float Distance(Vector3 a, Vector3 b)
        => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public record struct Quaternion(float x, float y, float z, float w)
{
    public static Quaternion identity => new(0, 0, 0, 1);

    /// <summary>Turns z degrees around z, then x around x, then y around y, as Unity does.</summary>
    public static Quaternion Euler(float x, float y, float z)
    {
        var (sx, cx) = MathF.SinCos(x * MathF.PI / 360);
        var (sy, cy) = MathF.SinCos(y * MathF.PI / 360);
        var (sz, cz) = MathF.SinCos(z * MathF.PI / 360);
        return new(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz,
            cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
    }
}

public static class Time
{
    private static readonly Stopwatch clock = Stopwatch.StartNew();

    /// <summary>Seconds since the start.</summary>
    public static float time => (float)clock.Elapsed.TotalSeconds;

    /// <summary>Stand-in only: stands for the next frame, in which new components start.</summary>
    public static void NextFrame() => MonoBehaviour.StartPending();
}

public static class Random
{
    private static readonly System.Random random = new();

    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}
