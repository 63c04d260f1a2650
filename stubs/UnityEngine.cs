// A plain stand-in for the parts of the Unity engine that src/ calls; it is not the engine. One
// global scene, frames of 0.02 s run by the host, and what a player sees and hears printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661 // Equals stays reference equality.

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null and tests false.
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destruction happens at once here, where Unity defers it to the end of the current
        /// frame's update; no OnDestroy is called.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            obj.destroyed = true;
            if (obj is Component component) component.gameObject.components.Remove(component);
            if (obj is not GameObject go) return;
            Engine.objects.Remove(go);
            go.components.ForEach(c => c.destroyed = true);
            foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
        }

        /// <summary>
        /// Only components are copied, each shallowly with MemberwiseClone, and children are left
        /// out, where Unity copies the whole hierarchy; the rotation is ignored.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            copy.activeSelf = false;
            copy.transform.position = position;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            Console.WriteLine($"{copy.name} at {position}");
            copy.SetActive(true);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in required.types.Where(t => !components.Any(t.IsInstanceOfType)))
                    AddComponent(t);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) component.Awaken();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Activate();
        }

        private void Activate()
        {
            foreach (var component in components.ToArray()) component.Awaken();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Activate();
        }

        /// <summary>
        /// A message that no script takes is dropped silently, where Unity's default receiver
        /// option reports an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToArray()) script.Receive(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string value) => gameObject.tag == value;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // On AddComponent to an active object, and when the object is activated.
        internal virtual void Awaken() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
        }

        internal override void Awaken()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }

        // Messages reach enabled scripts of active objects only, private methods included.
        internal void Receive(string message, object value = null)
        {
            if (Live) Call(message, value);
        }

        internal void Call(string message, object value = null)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var args = method?.GetParameters().Length == 1 ? new[] { value } : null;
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + Scale(parent.localScale, localPosition);
            set
            {
                var s = parent?.localScale ?? new(1, 1, 1);
                var offset = parent is null ? value : value - parent.position;
                localPosition = new(offset.x / s.x, offset.y / s.y, offset.z / s.z);
            }
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);

        // Keeps the world position.
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color green => new() { g = 1, a = 1 };
        public override string ToString() => FormattableString.Invariant($"RGBA({r}, {g}, {b}, {a})");
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);

        // A critically damped spring, x(t) = target + (a + b·t)·e^(−ωt), ω = 2 / smoothTime.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float omega = 2f / smoothTime, t = Time.deltaTime, a = current - target;
            float b = currentVelocity + omega * a, decay = MathF.Exp(-omega * t);
            currentVelocity = (b - omega * (a + b * t)) * decay;
            return target + (a + b * t) * decay;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode { A, D, E, F, Space, LeftArrow, RightArrow, Mouse0, Mouse1 }

    public static class Input
    {
        private static HashSet<KeyCode> held = new(), last = new();

        // Screen pixels, origin bottom left; set by the host.
        public static Vector3 mousePosition;

        // Stand-in only: the keys and mouse buttons held from the next frame on.
        public static void Hold(params KeyCode[] keys) => held = new(keys);
        internal static void EndFrame() => last = new(held);

        private static bool Held(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Held(key) && !last.Contains(key);
        public static bool GetMouseButton(int button) => Held(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => !Held(KeyCode.Mouse0 + button) && last.Contains(KeyCode.Mouse0 + button);

        // Only the Horizontal axis and the Jump button exist here.
        public static float GetAxisRaw(string axisName) =>
            (Held(KeyCode.D) || Held(KeyCode.RightArrow) ? 1 : 0) - (Held(KeyCode.A) || Held(KeyCode.LeftArrow) ? 1 : 0);
        public static bool GetButtonDown(string buttonName) => GetKeyDown(KeyCode.Space);
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects
            .Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        // An 800 × 600 screen centred on the camera, 60 px to a unit (orthographic size 5).
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var p = transform.position;
            return new(p.x + (screen.x - 400) / 60, p.y + (screen.y - 300) / 60, p.z + screen.z);
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) => Console.WriteLine($"{name}: animation {stateName}");
        /// <summary>
        /// Layer and normalized time are ignored; Unity starts the state at the given time on the
        /// given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip audioClip)
        {
            if (audioClip) Console.WriteLine($"{name}: sound {audioClip.name}");
        }

        // Play on awake: the clip plays when the object is activated.
        internal override void Awaken() => Play();
    }

    public class LineRenderer : Behaviour
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public static class Resources
    {
        // One asset per file of Resources/<path> beside the program, named after the file.
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).Order().Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) =>
            Console.WriteLine(FormattableString.Invariant($"gizmo: wire sphere at {center} radius {radius} {color}"));
    }

    public struct LayerMask { }

    public class WaitForFixedUpdate { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        public RequireComponent(params Type[] types) => this.types = types;
    }

    // Stand-in only: the host's side of the engine.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(MonoBehaviour, IEnumerator)> coroutines = new();

        // One frame in Unity's order. Every coroutine here waits for the next physics step.
        public static void Frame()
        {
            foreach (var script in Scripts().Where(s => !s.started && s.Live))
            {
                script.started = true;
                script.Call("Start");
            }
            Broadcast("FixedUpdate");
            Physics2D.Step();
            foreach (var (script, routine) in coroutines.ToArray())
            {
                coroutines.Remove((script, routine));
                if (script && routine.MoveNext()) coroutines.Add((script, routine));
            }
            Broadcast("Update");
            Broadcast("LateUpdate");
            Input.EndFrame();
        }

        private static MonoBehaviour[] Scripts() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        private static void Broadcast(string message)
        {
            foreach (var script in Scripts()) script.Receive(message);
        }
    }
}

namespace UnityEngine.Rendering { }

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene() => active;

        // Destroys the whole scene at once; the host builds the new one.
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine($"scene {sceneName}");
            // Unity finishes a LoadScene call during the next frame; here the old objects are gone
            // and the new name is active before the call returns.
            foreach (var go in Engine.objects.ToArray()) Object.Destroy(go);
            Engine.coroutines.Clear();
            active.name = sceneName;
        }
    }
}
