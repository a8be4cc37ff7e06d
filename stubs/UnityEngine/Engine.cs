// Stand-in for the Unity engine's player loop: Engine is the host's side (scenes in build order,
// frames, the next frame's input, prefabs); Application, Time, Screen, Input, PlayerPrefs and the
// rest are the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int frame;
        }

        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static List<Routine> routines = new List<Routine>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static int levelToLoad = -1;
        static int frameCount;

        /// <summary>
        /// The touches and keys of the next frame; the acceleration lasts until changed. A finger stays
        /// down, reported again at its last place as Stationary, until its touch has Ended or Canceled.
        /// </summary>
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly List<KeyCode> keys = new List<KeyCode>();
        public static Vector3 acceleration;

        public static void AddScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        /// <summary>Destroys every object, kept ones too, and forgets the scenes, time and input.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Destroy);
            scenes.Clear();
            routines.Clear();
            touches.Clear();
            keys.Clear();
            acceleration = Vector3.zero;
            Time.timeScale = 1f;
            Time.time = 0f;
            levelToLoad = -1;
        }

        /// <summary>Takes an object and its children out of the scene: it lives on only as a prefab to clone.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform)
            {
                Prefab(child.gameObject);
            }
            return go;
        }

        /// <summary>Destroys what is not kept, builds the scene, wakes it, then tells every object when asked.</summary>
        public static void Load(int index, bool notify)
        {
            // Unloaded objects are destroyed without OnDisable or OnDestroy, unlike a Unity scene
            // change, which sends both.
            objects.Where(go => !go.transform.Root().gameObject.persistent).ToList().ForEach(Destroy);
            Application.loadedLevelName = scenes[index].Key;
            int first = objects.Count;
            building = true;
            scenes[index].Value();
            building = false;
            WakeFrom(first);
            if (notify)
            {
                foreach (Component c in Live().SelectMany(go => go.components).ToList())
                {
                    Send(c, "OnLevelWasLoaded", index);
                }
            }
        }

        /// <summary>One frame: a requested load, then Start, Update, coroutines and Invoke, LateUpdate.</summary>
        public static void Frame(float seconds)
        {
            if (levelToLoad >= 0)
            {
                int index = levelToLoad;
                levelToLoad = -1;
                Load(index, true);
            }
            frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.touches = touches.ToArray();
            Input.keys = keys.ToArray();
            touches.Clear();
            touches.AddRange(Input.touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled).Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary }));
            keys.Clear();
            List<Behaviour> behaviours = Live().SelectMany(go => go.components).OfType<Behaviour>().ToList();
            foreach (Behaviour b in behaviours.Where(b => !b.started && b.enabled))
            {
                b.started = true;
                Send(b, "Start");
            }
            behaviours.ForEach(b => Send(b, "Update"));
            foreach (Routine r in routines.ToList().Where(r => r.frame < frameCount && r.resumeAt <= Time.time))
            {
                Step(r);
            }
            behaviours.ForEach(b => Send(b, "LateUpdate"));
        }

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static List<GameObject> Roots()
        {
            return objects.Where(go => go.transform.parent == null).ToList();
        }

        internal static IEnumerable<GameObject> Live()
        {
            return objects.Where(go => go.activeInHierarchy).ToList();
        }

        internal static Transform Root(this Transform t)
        {
            return t.parent == null ? t : t.parent.Root();
        }

        /// <summary>
        /// Calls the named method of any visibility, if the component has one and is alive, enabled
        /// and active; Awake also reaches a disabled one, and OnDisable comes whenever it is sent.
        /// </summary>
        internal static bool Send(Component c, string name, params object[] args)
        {
            Behaviour b = c as Behaviour;
            if (!c || b != null && !b.enabled && name != "Awake" && name != "OnDisable" || !c.gameObject.activeInHierarchy && name != "OnDisable")
            {
                return false;
            }
            Tuple<Type, string> key = Tuple.Create(c.GetType(), name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(c, m.GetParameters().Length == args.Length ? args : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        /// <summary>Awake (once) and OnEnable for a component that has come alive.</summary>
        internal static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Send(c, "OnEnable");
        }

        internal static void WakeFrom(int first)
        {
            objects.Skip(first).ToList().ForEach(Wake);
        }

        internal static void Wake(GameObject go)
        {
            if (!go.prefab && go.activeInHierarchy)
            {
                go.components.ToList().ForEach(Wake);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (building || go.prefab)
            {
                return;
            }
            if (active)
            {
                Wake(go);
            }
            else
            {
                go.components.OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList().ForEach(b => Send(b, "OnDisable"));
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void Destroy(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
            go.transform.children.ToList().ForEach(t => Destroy(t.gameObject));
            if (go.transform.parent)
            {
                go.transform.parent.children.Remove(go.transform);
            }
        }

        /// <summary>A copy of the object, its children and its components (fields as they are), in the scene.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name + (parent == null ? "(Clone)" : ""));
            clone.tag = original.tag;
            clone.SetActive(original.activeSelf);
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Skip(1))
            {
                // Components are copied field by field, so a reference to an object inside the
                // original still points there, unlike Unity's Instantiate, which redirects such
                // references to the copy.
                Component copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                copy.gameObject = clone;
                if (copy is Behaviour)
                {
                    ((Behaviour)copy).awoken = ((Behaviour)copy).started = false;
                }
                clone.components.Add(copy);
            }
            foreach (Transform child in original.transform)
            {
                Clone(child.gameObject, clone.transform);
            }
            return clone;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body, float delay)
        {
            Routine r = new Routine { owner = owner, body = body, resumeAt = Time.time + delay, frame = frameCount };
            routines.Add(r);
            if (delay == 0f)
            {
                Step(r);
            }
        }

        /// <summary>Runs a coroutine to its next yield; one that yields WaitForSeconds sleeps in scaled time.</summary>
        static void Step(Routine r)
        {
            r.frame = frameCount;
            if (!r.owner || !r.owner.gameObject.activeInHierarchy || !r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            // Any value other than WaitForSeconds, a nested coroutine too, resumes on the next
            // frame, whereas Unity waits for a nested coroutine to finish.
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            r.resumeAt = Time.time + (wait == null ? 0f : wait.seconds);
        }

        internal static IEnumerator Delayed(MonoBehaviour owner, string methodName)
        {
            Send(owner, methodName);
            yield break;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        /// <summary>
        /// Always true, unlike Unity, where it is false outside play mode in the editor.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static void LoadLevel(int index)
        {
            Engine.levelToLoad = index;
        }

        public static void LoadLevel(string name)
        {
            // An unknown name gives index -1, which leaves no load pending, so nothing happens,
            // where Unity reports an error.
            LoadLevel(Engine.SceneIndex(name));
        }

        /// <summary>
        /// Loads like LoadLevel, at the next frame, and returns nothing, unlike Unity, which loads
        /// in the background and returns an AsyncOperation.
        /// </summary>
        public static void LoadLevelAsync(int index)
        {
            LoadLevel(index);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Setting it has no effect here, unlike Unity, where it keeps the device screen awake or
        /// lets it sleep.
        /// </summary>
        public static int sleepTimeout;

        /// <summary>
        /// A fixed 1280 by 720, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these two keys exist here, unlike Unity's full key list.
        /// </summary>
        None,
        R
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static KeyCode[] keys = new KeyCode[0];

        public static Touch[] touches { get; internal set; } = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Vector3 acceleration
        {
            get { return Engine.acceleration; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing, unlike Unity, which unloads unused assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Saved values in memory; where PLAYERPREFS_FILE names a file they are read from it at first use and written back on each change.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
        static readonly Dictionary<string, string> values = file != null && File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return HasKey(key) ? int.Parse(values[key]) : defaultValue;
        }

        public static string GetString(string key)
        {
            return HasKey(key) ? values[key] : "";
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            // Each change is written to the file at once, whereas Unity writes saved values on
            // PlayerPrefs.Save or on quit.
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        static void Save()
        {
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
            }
        }
    }
}
