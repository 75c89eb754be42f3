// A stand-in for the Unity engine, which this machine lacks: the members that src/ and example/ call,
// doing what their names say. No renderer, no physics, no hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>A point or a direction in space.</summary>
public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public float magnitude => MathF.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);

    public Vector3 normalized => this.magnitude > 1e-5f ? this * (1.0f / this.magnitude) : default;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    // The direction turns along the great arc between a and b while the length moves linearly.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        Vector3 from = a.normalized, to = b.normalized;
        float angle = MathF.Acos(Math.Clamp(from.x * to.x + from.y * to.y + from.z * to.z, -1.0f, 1.0f));
        Vector3 direction = angle < 1e-4f
            ? Lerp(from, to, t)
            : (from * MathF.Sin((1 - t) * angle) + to * MathF.Sin(t * angle)) * (1.0f / MathF.Sin(angle));
        return direction * (a.magnitude + (b.magnitude - a.magnitude) * t);
    }

    public override string ToString() => $"({this.x:F2}, {this.y:F2}, {this.z:F2})";
}

/// <summary>Red, green, blue and alpha.</summary>
public struct Color(float r, float g, float b, float a)
{
    public float r = r, g = g, b = b, a = a;

    public static Color black => new Color(0, 0, 0, 1);

    public override string ToString() => $"RGBA({this.r:F2}, {this.g:F2}, {this.b:F2}, {this.a:F2})";
}

/// <summary>An axis-aligned box.</summary>
public struct Bounds(Vector3 center, Vector3 size)
{
    public Vector3 center = center, size = size;

    public bool Intersects(Bounds bounds)
    {
        Vector3 gap = this.center - bounds.center, reach = (this.size + bounds.size) * 0.5f;
        return Math.Abs(gap.x) <= reach.x && Math.Abs(gap.y) <= reach.y && Math.Abs(gap.z) <= reach.z;
    }
}

/// <summary>Float maths.</summary>
public static class Mathf
{
    public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;

    public static float Clamp01(float value) => Math.Clamp(value, 0.0f, 1.0f);
}

/// <summary>Frame time, scaled by timeScale.</summary>
public static class Time
{
    public static float timeScale = 1.0f;

    public static float deltaTime { get; internal set; }

    public static float time { get; internal set; }
}

public enum KeyCode
{
    Space, R, F, Escape,
}

/// <summary>The keyboard as it is in the current frame.</summary>
public static class Input
{
    internal static HashSet<KeyCode> down = new(), held = new();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
}

/// <summary>The mouse cursor.</summary>
public static class Cursor
{
    public static bool visible = true;
}

/// <summary>The running application.</summary>
public static class Application
{
    public static void Quit() => Engine.HasQuit = true;
}

/// <summary>The lighting of the loaded scene.</summary>
public static class RenderSettings
{
    public static Color ambientLight;
}

/// <summary>The console.</summary>
public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

/// <summary>An object of the scene: a name, a transform, components, active or not.</summary>
public class GameObject
{
    public string name;

    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        this.transform = this.AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform { get; }

    public bool activeSelf { get; private set; } = true;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        this.components.Add(component);
        if (this.activeSelf)
        {
            Enable(component);
        }
        return component;
    }

    public T GetComponent<T>() where T : Component => this.components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        bool activating = value && !this.activeSelf;
        this.activeSelf = value;
        if (activating)
        {
            this.components.ToList().ForEach(Enable);
        }
    }

    private static void Enable(Component component)
    {
        if (component is MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            behaviour.Call("OnEnable");
        }
    }
}

/// <summary>What is attached to a GameObject.</summary>
public class Component
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => this.gameObject.transform;
}

/// <summary>Where an object is and which way it faces.</summary>
public class Transform : Component
{
    public Vector3 position;

    public Vector3 forward = new Vector3(0, 0, 1);

    // Without a hierarchy the local position is the position.
    public Vector3 localPosition { get => this.position; set => this.position = value; }

    public void LookAt(Vector3 worldPosition)
    {
        this.forward = (worldPosition - this.position).normalized;
    }
}

/// <summary>A box of the given size around its object's position.</summary>
public class Collider : Component
{
    public bool enabled = true;

    public Vector3 size = new Vector3(1, 1, 1);

    public Bounds bounds => this.enabled ? new Bounds(this.transform.position, this.size) : default;
}

/// <summary>A surface's colour.</summary>
public class Material
{
    public Color color;
}

/// <summary>Holds its object's material; draws nothing.</summary>
public class Renderer : Component
{
    public Material material = new();
}

/// <summary>Plays one animation state at a time; a switch takes effect at once.</summary>
public class Animator : Component
{
    // The states' length in seconds, which in Unity comes with their clips.
    public float StateLength = 1.0f;

    private string state;

    private float stateStart;

    public void Play(string stateName, int layer) => this.CrossFadeInFixedTime(stateName, 0.0f, layer, 0.0f);

    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset)
    {
        this.state = stateName;
        this.stateStart = Time.time - fixedTimeOffset;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
        new AnimatorStateInfo(this.state, (Time.time - this.stateStart) / this.StateLength);
}

/// <summary>An Animator's current state; the whole part of normalizedTime counts loops.</summary>
public struct AnimatorStateInfo(string state, float normalizedTime)
{
    public float normalizedTime = normalizedTime;

    public bool IsName(string name) => state == name;
}

/// <summary>A script: the engine calls its Awake, OnEnable, Start and Update, and runs its coroutines.</summary>
public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Engine.coroutines.Add(routine);
        }
    }

    internal void Call(string method) =>
        this.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
}

/// <summary>The engine's own part, which Unity keeps to itself: frames, held keys, emptying.</summary>
public static class Engine
{
    internal static List<GameObject> objects = new();

    internal static List<IEnumerator> coroutines = new();

    public static bool HasQuit { get; internal set; }

    // One frame of these unscaled seconds and keys going down: Starts due, Updates, coroutines.
    public static void Frame(float seconds, params KeyCode[] keysDown)
    {
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Input.down = new HashSet<KeyCode>(keysDown);
        List<IEnumerator> waiting = coroutines.ToList();
        List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeSelf && !b.started))
        {
            behaviour.started = true;
            behaviour.Call("Start");
        }
        foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeSelf && b.started))
        {
            behaviour.Call("Update");
        }
        foreach (IEnumerator routine in waiting.Where(r => !r.MoveNext()))
        {
            coroutines.Remove(routine);
        }
    }

    public static void Hold(KeyCode key, bool held)
    {
        _ = held ? Input.held.Add(key) : Input.held.Remove(key);
    }

    public static void Reset()
    {
        objects.Clear();
        coroutines.Clear();
        Input.held.Clear();
        Time.time = 0.0f;
        Time.timeScale = 1.0f;
        HasQuit = false;
    }
}
