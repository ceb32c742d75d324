// A stand-in for the Unity engine, not the engine: only what src/ calls, plus Engine, the host's
// side (the scene and the frame call). Nothing is drawn; sound is a printed line.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    internal float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3();
}

/// <summary>Euler angles in degrees, applied Z, then X, then Y; forward is +Z and up is +Y.</summary>
public struct Quaternion
{
    N.Quaternion q;

    Quaternion(N.Quaternion q) { this.q = q; }

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.PI / 180, x * Mathf.PI / 180, z * Mathf.PI / 180));
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public static Quaternion LookRotation(Vector3 forward) =>
        Euler(-Degrees(System.Math.Asin(forward.y / forward.magnitude)), Degrees(System.Math.Atan2(forward.x, forward.z)), 0);

    public Vector3 eulerAngles
    {
        get
        {
            Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * new Vector3(0, 1, 0);
            return new Vector3(Degrees(System.Math.Asin(System.Math.Clamp(-forward.y, -1, 1))),
                Degrees(System.Math.Atan2(forward.x, forward.z)), Degrees(System.Math.Atan2(right.y, up.y)));
        }
    }

    // An angle in [0, 360).
    static float Degrees(double radians) => ((float)(radians * 180 / System.Math.PI) % 360 + 360) % 360;

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);

    public static Vector3 operator *(Quaternion a, Vector3 v)
    {
        var r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), a.q);
        return new Vector3(r.X, r.Y, r.Z);
    }
}

public static class Mathf
{
    public const float PI = (float)System.Math.PI;
    public static float Sin(float f) => (float)System.Math.Sin(f);
    public static float Cos(float f) => (float)System.Math.Cos(f);
    public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
    public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
}

public static class Random
{
    static System.Random random = new System.Random();

    public static void InitState(int seed) => random = new System.Random(seed);
    public static int Range(int min, int max) => random.Next(min, max);
    public static float value => (float)random.NextDouble();
}

/// <summary>Answers what the host set for the current frame.</summary>
public static class Input
{
    public static HashSet<string> keys = new();
    public static Dictionary<string, float> axes = new();

    public static bool GetKey(string name) => keys.Contains(name);
    public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
}

public static class Cursor
{
    public static bool visible = true;
}

public static class Application
{
    public static void Quit() => Engine.quit = true;
}

public class Object
{
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // The clone keeps the original's name, where Unity appends "(Clone)". Each component is a
        // shallow MemberwiseClone, so reference fields stay shared with the prefab.
        var clone = new GameObject(original.name) { tag = original.tag };
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        foreach (var component in original.components)
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        Engine.Add(clone);
        return clone;
    }

    public static void Destroy(GameObject gameObject) => Engine.destroyed.Add(gameObject);
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public Transform transform = new();
    internal List<Component> components = new();

    public GameObject(string name) { this.name = name; }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    /// <summary>
    /// A tag that was never defined gives an empty array here, where Unity throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
}

public class Transform
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 eulerAngles => rotation.eulerAngles;
}

public class MonoBehaviour : Component
{
    internal bool started;

    // Start, Update and OnCollisionEnter are private in the scripts: called by name, as Unity does.
    internal void Call(string message, params object[] args) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
}

/// <summary>Not rendered: Play and Stop print a line, the stand-in for the speakers.</summary>
public class AudioSource : Component
{
    public bool playOnAwake, isPlaying;

    public void Play() { isPlaying = true; Say("plays"); }
    public void Stop() { isPlaying = false; Say("stops"); }

    void Say(string what) =>
        System.Console.WriteLine($"{gameObject.name}: AudioSource {System.Array.IndexOf(GetComponents<AudioSource>(), this)} {what}");
}

public class Collision
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

/// <summary>The host's side: the scene, and one call per frame in Unity's order.</summary>
public static class Engine
{
    public static List<GameObject> scene = new();
    public static bool quit;
    internal static HashSet<GameObject> destroyed = new();
    static HashSet<(GameObject, GameObject)> contacts = new();

    public static void Add(GameObject gameObject)
    {
        scene.Add(gameObject);
        foreach (var audioSource in gameObject.GetComponents<AudioSource>())
            if (audioSource.playOnAwake) audioSource.Play();
    }

    public static void Frame()
    {
        // Objects instantiated in a Start are started in the same pass.
        for (int i = 0; i < scene.Count; i++)
            foreach (var behaviour in scene[i].GetComponents<MonoBehaviour>())
                if (!behaviour.started) { behaviour.started = true; behaviour.Call("Start"); }

        var bodies = scene.Where(g => g.GetComponent<Rigidbody>() != null).ToList();
        // Physics is one fixed 0.02-second step per frame with no gravity, drag or collision
        // response. Unity steps FixedUpdate on its own clock and applies gravity by default.
        foreach (var body in bodies) body.transform.position += body.GetComponent<Rigidbody>().velocity * 0.02f;
        for (int i = 0; i < bodies.Count; i++)
            for (int j = i + 1; j < bodies.Count; j++)
            {
                GameObject a = bodies[i], b = bodies[j];
                // Any two bodies whose centres are closer than 1 touch, with no Collider, which
                // Unity requires. OnCollisionEnter fires only on the frame a pair first comes
                // within range.
                if ((a.transform.position + b.transform.position * -1).magnitude >= 1) contacts.Remove((a, b));
                else if (contacts.Add((a, b))) { Touch(a, b); Touch(b, a); }
            }

        for (int i = 0; i < scene.Count; i++)
            foreach (var behaviour in scene[i].GetComponents<MonoBehaviour>())
                if (behaviour.started) behaviour.Call("Update");

        scene.RemoveAll(destroyed.Contains);
        destroyed.Clear();
    }

    static void Touch(GameObject self, GameObject other)
    {
        foreach (var behaviour in self.GetComponents<MonoBehaviour>())
            behaviour.Call("OnCollisionEnter", new Collision { gameObject = other });
    }
}
