// A stand-in for the Unity engine: what the game's scripts call, the math handed to System.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine;

public class GameObject
{
    public string name;
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        this.transform = this.AddComponent<Transform>();
        Application.objects.Add(this);
    }

    public bool activeInHierarchy => this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);
    private string Path => this.transform.parent == null ? this.name : this.transform.parent.gameObject.Path + "/" + this.name;
    public static GameObject Find(string name) => Application.objects.FirstOrDefault(g => g.activeInHierarchy && ("/" + g.Path).EndsWith("/" + name));
    public static GameObject[] FindGameObjectsWithTag(string tag) => Application.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

    public void SetActive(bool value)
    {
        this.activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        this.components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => this.components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() where T : Component
    {
        return this.components.OfType<T>().Concat(this.transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }
}

public class Component
{
    public GameObject gameObject;

    public Transform transform => this.gameObject.transform;
    public string name => this.gameObject.name;
    public string tag => this.gameObject.tag;
    public T GetComponent<T>() where T : Component => this.gameObject.GetComponent<T>();
}

public class Transform : Component
{
    /// <summary>
    /// This is a world position that a parent's movement never changes, unlike Unity, where
    /// children follow their parent's transform.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent;

    public IEnumerable<Transform> children => Application.objects.Select(g => g.transform).Where(t => t.parent == this);
    public Transform GetChild(int index) => this.children.ElementAt(index);

    public void Rotate(float x, float y, float z, Space relativeTo)
    {
        this.rotation = Quaternion.Euler(new Vector3(x, y, z)) * this.rotation;
    }

    public void Translate(float x, float y, float z)
    {
        this.position += this.rotation * new Vector3(x, y, z);
    }
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class AudioSource : Component
{
    public float volume = 1;
}

public class TextMesh : Component
{
    public string text;
}

public class Collider : Component
{
}

public class Material
{
    public string name;
}

public class Renderer : Component
{
    private Material _material;

    public Material material
    {
        get => this._material = this._material == null || this._material.name.EndsWith(" (Instance)") ? this._material : new Material { name = this._material.name + " (Instance)" };
        set => this._material = value;
    }
}

public class Camera : Component
{
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

    public Ray ScreenPointToRay(Vector3 point)
    {
        float scale = MathF.Tan(MathF.PI / 6) / Screen.height;
        Vector3 direction = new Vector3((2 * point.x - Screen.width) * scale, (2 * point.y - Screen.height) * scale, 1);
        return new Ray { origin = this.transform.position, direction = this.transform.rotation * direction };
    }
}

// Mass 1; damped; asleep after 0.1 s without force.
public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;

    private Vector3 _force;
    private Vector3 _torque;
    private float _rest;

    public void AddForce(Vector3 force)
    {
        this._force += force;
    }

    public void AddTorque(Vector3 torque)
    {
        this._torque += torque;
    }

    internal void Step(float deltaTime)
    {
        this._rest = this._force.Equals(new Vector3()) && this._torque.Equals(new Vector3()) ? this._rest + deltaTime : 0;
        float damping = this._rest < 0.1f ? 0.5f : 0;
        this.velocity = (this.velocity + this._force * deltaTime) * damping;
        this.angularVelocity = (this.angularVelocity + this._torque * deltaTime) * damping;
        this._force = this._torque = new Vector3();

        Numerics.Vector3 turn = this.angularVelocity * deltaTime;
        if (turn != Numerics.Vector3.Zero)
        {
            this.transform.rotation = (Quaternion)Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(turn), turn.Length()) * this.transform.rotation;
        }
        this.transform.position += this.velocity * deltaTime;
    }
}

public struct Vector3
{
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static implicit operator Numerics.Vector3(Vector3 v) => new Numerics.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => Numerics.Vector3.Add(a, b);
    public static Vector3 operator *(Vector3 a, float d) => Numerics.Vector3.Multiply(a, d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Numerics.Vector3.Lerp(a, b, Math.Clamp(t, 0, 1));
    public static float Distance(Vector3 a, Vector3 b) => Numerics.Vector3.Distance(a, b);
    public override string ToString() => $"({this.x:0.##}, {this.y:0.##}, {this.z:0.##})";
}

public struct Quaternion
{
    private Numerics.Quaternion _value;

    public static Quaternion identity => Numerics.Quaternion.Identity;
    public static implicit operator Numerics.Quaternion(Quaternion q) => q._value;
    public static implicit operator Quaternion(Numerics.Quaternion q) => new Quaternion { _value = q };
    public static Quaternion operator *(Quaternion a, Quaternion b) => a._value * b._value;
    public static Vector3 operator *(Quaternion q, Vector3 v) => Numerics.Vector3.Transform(v, q._value);

    public Vector3 eulerAngles
    {
        get
        {
            Numerics.Quaternion q = this._value;
            double x = Math.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
            double y = Math.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y));
            double z = Math.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z));
            return new Vector3(Degrees(x), Degrees(y), Degrees(z));
        }
    }

    public static Quaternion Euler(Vector3 e) => Numerics.Quaternion.CreateFromYawPitchRoll(e.y * MathF.PI / 180, e.x * MathF.PI / 180, e.z * MathF.PI / 180);
    public static float Angle(Quaternion a, Quaternion b) => (float)(Math.Acos(Math.Min(Math.Abs(Numerics.Quaternion.Dot(a, b)), 1)) * 360 / Math.PI);
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Numerics.Quaternion.Lerp(a, b, Math.Clamp(t, 0, 1));
    private static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
}

public struct Ray
{
    public Vector3 origin;
    public Vector3 direction;
}

public struct RaycastHit
{
    public Collider collider;
    public Transform transform;
}

public static class Physics
{
    // Colliders are spheres of radius 0.5; the nearest along the ray is hit.
    public static bool Raycast(Ray ray, out RaycastHit hit)
    {
        Numerics.Vector3 Offset(Collider c) => (Numerics.Vector3)c.transform.position - ray.origin;
        float Along(Collider c) => Numerics.Vector3.Dot(Offset(c), Numerics.Vector3.Normalize(ray.direction));
        Collider nearest = Application.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Collider>())
            .Where(c => c != null && Along(c) > 0 && Offset(c).LengthSquared() - Along(c) * Along(c) <= 0.25f).MinBy(Along);
        hit = new RaycastHit { collider = nearest, transform = nearest?.transform };
        return nearest != null;
    }
}

public enum KeyCode
{
    Escape,
    LeftShift,
    LeftControl,
    LeftAlt,
    LeftCommand
}

public enum Space
{
    World
}

// The host sets buildLevel, which builds a scene's objects, and calls Frame.
public static class Application
{
    public static List<GameObject> objects = new();
    public static Action<string> buildLevel;
    public static bool quit;
    public static string loadedLevelName;

    private static string _next;

    public static void LoadLevel(string name)
    {
        _next = name;
    }

    public static void Quit()
    {
        quit = true;
    }

    /// <summary>
    /// Only Start, FixedUpdate and Update are ever invoked here, unlike Unity, which also calls
    /// Awake, OnEnable and LateUpdate.
    /// </summary>
    public static void Frame()
    {
        Time.timeSinceLevelLoad += Time.deltaTime;
        foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
        // FixedUpdate runs exactly once per frame with the same delta as Update, unlike Unity,
        // where it runs zero or more times at its own fixed step.
        Behaviours().ForEach(b => Call(b, "FixedUpdate"));
        objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).ToList().ForEach(r => r?.Step(Time.deltaTime));
        Behaviours().ForEach(b => Call(b, "Update"));

        if (_next != null)
        {
            objects.Clear();
            loadedLevelName = _next;
            _next = null;
            Time.timeSinceLevelLoad = 0;
            buildLevel(loadedLevelName);
        }
    }

    private static List<MonoBehaviour> Behaviours() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

    private static void Call(MonoBehaviour behaviour, string method)
    {
        behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(behaviour, null);
    }
}

// Fed by the host.
public static class Input
{
    public static Dictionary<string, float> axes = new();
    public static Vector3 mousePosition;
    public static bool mouseHeld;
    public static bool mouseDown;
    public static bool mouseUp;
    public static List<KeyCode> keysHeld = new();
    public static List<KeyCode> keysDown = new();

    public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);
    public static bool GetKey(KeyCode key) => keysHeld.Contains(key) || keysDown.Contains(key);
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    /// <summary>
    /// Only button 0 ever reads as pressed here, unlike Unity, where buttons 1 and 2 report their
    /// own state.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
}

// In memory.
public static class PlayerPrefs
{
    private static Dictionary<string, object> _values = new();

    public static bool HasKey(string key) => _values.ContainsKey(key);
    public static void DeleteAll() => _values.Clear();
    public static int GetInt(string key) => _values.GetValueOrDefault(key) is int value ? value : 0;
    public static float GetFloat(string key) => _values.GetValueOrDefault(key) is float value ? value : 0;
    public static string GetString(string key) => _values.GetValueOrDefault(key) as string ?? "";
    public static void SetInt(string key, int value) => _values[key] = value;
    public static void SetFloat(string key, float value) => _values[key] = value;
    public static void SetString(string key, string value) => _values[key] = value;
}

public static class Time
{
    /// <summary>
    /// The step is fixed at 0.02 s per frame, unlike Unity, where deltaTime is measured from real
    /// frame times.
    /// </summary>
    public static float deltaTime = 0.02f;
    public static float timeSinceLevelLoad;
}

public static class Cursor
{
    public static bool visible;
}

public static class Screen
{
    public static int width = 800;
    public static int height = 600;
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
}
