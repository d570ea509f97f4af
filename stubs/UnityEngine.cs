// Stand-in for the Unity engine (UnityEngine): objects and components, the frame loop with Invoke and
// coroutines, Debug, Resources, JsonUtility, Random, Application, Color and a silent AudioSource. It
// holds only what the game's scripts call; the start program drives PlayerLoop.Tick once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Removal happens at once, sends no OnDisable or OnDestroy, and leaves the GameObject in
        /// place with no components; Unity destroys at the end of the frame and sends both
        /// messages.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Component c in go.components.ToList()) Destroy(c);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                PlayerLoop.live.Remove(c);
            }
        }

        /// <summary>
        /// Does nothing here; Unity moves the object to a scene that is kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        /// <summary>A new active object with a new instance of each component, its public fields copied.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, since a component gives a null source, and the
            // copy keeps the source's name; Unity also copies from a component and appends (Clone)
            // to the name.
            GameObject source = original as GameObject, copy = new GameObject(source.name);
            copy.SetActive(false);
            foreach (Component c in source.components)
            {
                Component clone = copy.Add(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(clone, f.GetValue(c));
            }
            copy.SetActive(true);
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (activeSelf) PlayerLoop.Enable(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>An inactive object is a prefab: its components get no messages until it is activated.</summary>
        public void SetActive(bool value)
        {
            bool wake = value && !activeSelf;
            // Deactivating sends no OnDisable and leaves the components in the frame loop, so they
            // still get Update; in Unity, the components of an inactive object stop getting
            // Update.
            activeSelf = value;
            if (wake) foreach (Component c in components.ToList()) PlayerLoop.Enable(c);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) =>
            PlayerLoop.invokes.Add((PlayerLoop.time + time, this, methodName));

        public object StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            var coroutine = (this, stack, new float[] { 0 });
            if (PlayerLoop.Step(coroutine)) PlayerLoop.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The engine's frame loop: Awake and OnEnable on enabling, Start, Update, Invoke and coroutines.</summary>
    public static class PlayerLoop
    {
        public static float time;
        public static int frameCount;
        internal static readonly List<Component> live = new List<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        internal static readonly List<(float at, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static readonly List<(MonoBehaviour owner, Stack<IEnumerator> stack, float[] wakeAt)> coroutines = new List<(MonoBehaviour, Stack<IEnumerator>, float[])>();

        internal static void Enable(Component c)
        {
            live.Add(c);
            Send(c, "Awake");
            if (live.Contains(c)) Send(c, "OnEnable");
        }

        /// <summary>Calls a message method of the component, declared on its type or a base type; an exception is logged.</summary>
        public static void Send(Component c, string message)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    Guard(() => m.Invoke(c, null));
                    return;
                }
            }
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        public static void Tick(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            foreach (Component c in live.ToList())
            {
                if (!live.Contains(c)) continue;
                if (started.Add(c)) Send(c, "Start");
                Send(c, "Update");
            }
            foreach (var invoke in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(invoke);
                if (live.Contains(invoke.target)) Send(invoke.target, invoke.method);
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (!live.Contains(coroutine.owner) || !Step(coroutine)) coroutines.Remove(coroutine);
            }
        }

        /// <summary>Runs a coroutine to its next wait: a yielded IEnumerator runs to its end first,
        /// WaitForSeconds waits, anything else waits a frame. False once it has ended.</summary>
        internal static bool Step((MonoBehaviour owner, Stack<IEnumerator> stack, float[] wakeAt) c)
        {
            try
            {
                while (c.stack.Count > 0 && time >= c.wakeAt[0])
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) c.stack.Pop();
                    else if (top.Current is IEnumerator inner) c.stack.Push(inner);
                    else
                    {
                        if (top.Current is WaitForSeconds wait) c.wakeAt[0] = time + wait.seconds;
                        return true;
                    }
                }
                return c.stack.Count > 0;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        public static int targetFrameRate = 60;
        public static bool quitting;
        /// <summary>
        /// Only raises this flag; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => quitting = true;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>Reads a file of the Resources folder shipped beside the build, whatever its extension.</summary>
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // A missing folder throws here, from Directory.GetFiles; Unity's Resources.Load gives
            // null for a path that holds nothing.
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new T { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>There is no sound device: the clip is named on standard output.</summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
