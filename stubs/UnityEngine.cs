// Stand-in for the Unity engine's core (UnityEngine): objects and components, the frame loop with
// its coroutines, and the few value types, assets and services that the game's scripts use.
// No rendering, physics or input: the host (the example, the tests) builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Destruction shows only through this bool test: unlike Unity, == is not overloaded, so a
        /// destroyed object does not compare equal to null.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// Destroys at once and calls OnDestroy before returning, whereas Unity waits until the end
        /// of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var part in gameObject.components.ToList())
                    Destroy(part);
                GameObject.scene.Remove(gameObject);
            }
            else if (obj is Component component && !component.destroyed)
            {
                component.gameObject.components.Remove(component);
                GameObject.Call(component, "OnDestroy");
            }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;

        /// <summary>
        /// Also returns components on inactive objects, which Unity's FindObjectOfType skips.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => GameObject.AllComponents.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static List<Component> sleeping; // while a scene is built: the components whose Awake waits
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal static IEnumerable<Component> AllComponents => scene.SelectMany(g => g.components);
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only sets the flag: unlike Unity, components keep getting Start and Update, and OnEnable
        /// and OnDisable are never called.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            if (sleeping != null)
                sleeping.Add(component);
            else
                Call(component, "Awake");
            return component;
        }

        /// <summary>
        /// A missing receiver is ignored here, where Unity's default logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToList())
                Call(component, methodName, value);
        }

        internal static void Call(Component component, string method, params object[] args)
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Step();
            Time.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        int frame;
        double until;

        internal bool Ready => frame < Time.frameCount && routine.Current switch
        {
            WaitForSeconds _ => Time.gameTime + 1e-6 >= until,
            WaitForSecondsRealtime _ => Time.realTime + 1e-6 >= until,
            Coroutine other => other.done,
            _ => true,
        };

        internal void Step()
        {
            done = !routine.MoveNext();
            frame = Time.frameCount;
            until = routine.Current switch
            {
                WaitForSeconds wait => Time.gameTime + wait.seconds,
                WaitForSecondsRealtime wait => Time.realTime + wait.seconds,
                _ => 0,
            };
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate
    {
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Fixed at fixedDeltaTime times timeScale, unlike Unity's measured frame time.
        /// </summary>
        public static float deltaTime => fixedDeltaTime * timeScale;
        public static int frameCount;
        internal static double gameTime, realTime;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // The host's call: runs frames for a span of real seconds, a frame each fixedDeltaTime.
        public static void Run(float seconds)
        {
            // Every frame here is also one fixed step, but FixedUpdate is never called.
            for (int frame = 0; frame < Math.Round(seconds / fixedDeltaTime); frame++)
            {
                frameCount++;
                realTime += fixedDeltaTime;
                gameTime += deltaTime;
                SceneManagement.SceneManager.LoadPending();
                var behaviours = GameObject.AllComponents.OfType<MonoBehaviour>().ToList();
                foreach (var behaviour in behaviours.Where(b => b && !b.started))
                {
                    behaviour.started = true;
                    GameObject.Call(behaviour, "Start");
                }
                foreach (var behaviour in behaviours.Where(b => b))
                    GameObject.Call(behaviour, "Update");
                foreach (var coroutine in coroutines.ToList().Where(c => !c.done && c.owner && c.Ready))
                    coroutine.Step();
                coroutines.RemoveAll(c => c.done || !c.owner);
            }
        }
    }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a = 1f);

    public record struct Color32(byte r, byte g, byte b, byte a);

    public record struct Rect(float x, float y, float width, float height);

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// There is no parenting, so local values are the world values.
        /// </summary>
        public Vector3 localPosition { get => position; set => position = value; }
        public Quaternion localRotation { get => rotation; set => rotation = value; }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class MeshRenderer : Component
    {
        public Material[] materials;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class GUITexture : Component
    {
    }

    public class Camera : Component
    {
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        bool readable = true;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => readable &= !makeNoLongerReadable;

        public Color32[] GetPixels32()
        {
            if (!readable)
                throw new UnityException($"Texture '{name}' is not readable.");
            return pixels.Select(c => new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255), (byte)(c.a * 255))).ToArray();
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = Math.Clamp(u * width - 0.5f, 0, width - 1), y = Math.Clamp(v * height - 0.5f, 0, height - 1);
            int left = (int)x, bottom = (int)y, right = Math.Min(left + 1, width - 1), top = Math.Min(bottom + 1, height - 1);
            Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            Color Pixel(int px, int py) => pixels[py * width + px];
            return Lerp(Lerp(Pixel(left, bottom), Pixel(right, bottom), x - left), Lerp(Pixel(left, top), Pixel(right, top), x - left), y - bottom);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores cam and any rotation or scale: the result is the screen point minus the
            // rect's position, and the method always returns true.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        /// <summary>
        /// Kept in memory for the process only, where Unity writes them to disk.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Application
    {
        public static string persistentDataPath; // set by the host
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class RequireComponentAttribute : Attribute
    {
        /// <summary>
        /// Records nothing: unlike Unity, adding a component never adds the required one.
        /// </summary>
        public RequireComponentAttribute(Type type)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }
}
