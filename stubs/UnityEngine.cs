// Stand-in for the UnityEngine assembly; the engine itself is not rebuilt. It holds the objects,
// components, maths and assets that the plug-in calls, and a plain player loop (Engine) that runs
// Start, FixedUpdate, Update and coroutines as the engine does. Rotations compose as sums of Euler
// angles, which is exact for turns about one axis, the only kind the plug-in makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>
        /// Copies the hierarchy with its components. References to objects inside the copied
        /// hierarchy are pointed at their copies. A fake prefab's copy is active.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<object, object>();
            GameObject copy = original.Copy(null, copies);
            foreach (object c in copies.Values)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && copies.TryGetValue(o, out object mapped))
                        {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            copy.SetActive(copy.activeSelf || original.isFakePrefab);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : class
        {
            return Engine.Live<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isFakePrefab;
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs Awake on a component as it is added, but this stub runs no callback here.
            // Only Start, FixedUpdate and Update are ever called, by Engine.Step.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        internal GameObject Copy(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Clone();
                copies[component] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, copies);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => GetComponent<Renderer>();

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// Unity's Instantiate gives the copy its own copies of serialized lists and arrays. This
        /// MemberwiseClone leaves reference fields, such as lists, shared between original and
        /// copy. Only fields holding Unity Objects are then pointed at their copies.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        /// <summary>
        /// Keeps the world position, as the engine does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Vector3 position
        {
            // Unity applies the parent's rotation and scale to local positions, but this stub only
            // adds parent offsets.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void Rotate(float x, float y, float z)
        {
            Vector3 e = rotation.eulerAngles;
            rotation = Quaternion.Euler(e.x + x, e.y + y, e.z + z);
        }

        /// <summary>
        /// Unity's Find also accepts a slash-separated path to deeper descendants. This stub only
        /// matches a direct child's exact name.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine up to its first yield now, and on from there in later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.LightProbeUsage lightProbeUsage;
        public Material sharedMaterial;
        private bool ownsMaterial;

        /// <summary>
        /// The first read gives the renderer its own copy of the shared material, as the engine does.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            properties = new Dictionary<string, object>(source.properties);
        }

        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
        public Color GetColor(string property) => (Color)properties[property];
    }

    public class Shader : Object { }

    public class Texture : Object { }

    /// <summary>
    /// The stand-in bundle is a plain text file. A line "material NAME" is a material with a blank
    /// texture, "collection NAME" a sprite collection whose lines after it are "sprite width height"
    /// in pixels, and "animation NAME" a library whose lines after it are "clip frames fps [loop]".
    /// Lines starting with # are comments.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            Component asset = null;
            foreach (string line in File.ReadLines(path))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith('#'))
                {
                    continue;
                }
                if (words[0] == "material")
                {
                    bundle.assets[words[1]] = new Material { name = words[1], mainTexture = new Texture { name = words[1] } };
                }
                else if (words[0] == "collection" || words[0] == "animation")
                {
                    var holder = new GameObject(words[1]);
                    asset = words[0] == "collection" ? holder.AddComponent<tk2dSpriteCollectionData>() : holder.AddComponent<tk2dSpriteAnimation>();
                    bundle.assets[words[1]] = holder;
                }
                else if (asset is tk2dSpriteCollectionData collection)
                {
                    collection.spriteDefinitions.Add(new tk2dSpriteDefinition { name = words[0], width = int.Parse(words[1]), height = int.Parse(words[2]) });
                }
                else
                {
                    ((tk2dSpriteAnimation)asset).clips.Add(new tk2dSpriteAnimationClip { name = words[0], frames = int.Parse(words[1]), fps = int.Parse(words[2]), loop = words.Contains("loop") });
                }
            }
            return bundle;
        }

        /// <summary>
        /// Unity returns null for a name not in the bundle, but this dictionary lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public T LoadAsset<T>(string assetName) where T : Object => assets[assetName] as T;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
        }

        private static float Wrap(float degrees) => (degrees % 360 + 360) % 360;
    }

    public record struct Color(float r, float g, float b);

    public static class Random
    {
        public static float value => (float)System.Random.Shared.NextDouble();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// Unity's fixedDeltaTime is a settable property with 0.02 as its default. Here it is fixed
        /// at that value.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The player loop. Each Step is one frame of FrameTime seconds: Start for behaviours that have
    /// not started, FixedUpdate once for each fixed step due, Update, then the coroutines whose wait
    /// is over. Inactive objects and their children get none of these.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1 / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        private static int frames, fixedSteps;

        public static void Step()
        {
            frames++;
            Time.time = frames * FrameTime;
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            while ((fixedSteps + 1) * Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                fixedSteps++;
                Live<MonoBehaviour>().ForEach(b => Call(b, "FixedUpdate"));
            }
            Live<MonoBehaviour>().ForEach(b => Call(b, "Update"));
            // Unity stops a behaviour's coroutines when its object is deactivated. Here they only
            // wait, and go on once the object is active again.
            foreach (var due in routines.Where(r => r.wake <= Time.time && r.owner.gameObject.activeInHierarchy).ToList())
            {
                routines.Remove(due);
                Resume(due.owner, due.routine);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Step();
            }
        }

        /// <summary>
        /// Destroys every object and stops every coroutine, for a fresh game.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            routines.Clear();
        }

        internal static List<T> Live<T>() where T : class
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((owner, routine, routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0));
            }
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off, BlendProbes }
}
