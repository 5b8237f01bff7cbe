// Stand-in for Unity's engine (namespace UnityEngine), not Unity itself: only the members that src and
// the example call, enough for the game's scripts to run outside the editor. PlayerLoop is the part of
// Unity that runs the scripts: the host (example/) calls it to run frames and to quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Object => scene.SelectMany(go => go.components).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Marks the object kept whether or not it is a root, while Unity applies DontDestroyOnLoad
        /// only to root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => destroyQueue.Add(obj);

        internal static void DestroyQueued()
        {
            foreach (Object obj in destroyQueue.ToArray())
            {
                obj.DestroyNow();
            }
            destroyQueue.Clear();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, parent, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(pair => pair.Key is Component).ToList())
            {
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(pair.Key);
                            // Only references to objects inside the copied tree are remapped; any
                            // other value, a list included, is assigned as it is. A clone
                            // therefore shares the original's lists, whereas Unity gives the copy
                            // its own serialized list.
                            field.SetValue(pair.Value, value is Object inside && copies.TryGetValue(inside, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            foreach (Component component in copies.Values.OfType<Component>().ToList())
            {
                PlayerLoop.Send(component, "Awake");
            }
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name);
            copy.transform.SetParent(parent);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
            {
                copies[component] = copy.Add(component.GetType());
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, copy.transform, copies);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
            // The first component is always a RectTransform, where Unity gives a new object a
            // plain Transform. The transform property and Clone's Skip(1) rely on it sitting at
            // index 0.
            Add(typeof(RectTransform));
        }

        public Transform transform => (Transform)components[0];

        // Awake runs at once, as in Unity.
        public T AddComponent<T>() where T : Component
        {
            Component component = Add(typeof(T));
            PlayerLoop.Send(component, "Awake");
            return (T)component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        internal override void DestroyNow()
        {
            transform.SetParent(null);
            Mark(this);
        }

        static void Mark(GameObject gameObject)
        {
            gameObject.destroyed = true;
            scene.Remove(gameObject);
            gameObject.components.ForEach(component => component.destroyed = true);
            gameObject.transform.children.ForEach(child => Mark(child.gameObject));
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() where T : class => owner.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class => owner.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs the routine at once up to its first yield; the player loop resumes it.
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Run(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the instance; Unity also calls a new ScriptableObject's Awake and
        /// OnEnable, which this stub does not.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    // Missing art: a sprite is a name and no pixels.
    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    // The sound device's stand-in: playing prints one line naming the sound.
    public class AudioSource : Component
    {
        public void Play() => Console.WriteLine("[sound] " + name);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        // A frame is 1/64 s, so game time adds up exactly.
        public const float deltaTime = 1f / 64;

        public static float time => PlayerLoop.frameCount * deltaTime;
    }

    public static class PlayerLoop
    {
        internal static int frameCount;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
            public CustomYieldInstruction wait;
        }

        // One frame: Start before a behaviour's first Update, Update, coroutines, tweens, then the destroys.
        public static void Frame()
        {
            frameCount++;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            behaviours.ForEach(behaviour => Send(behaviour, "Update"));
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.owner == null)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frameCount && (routine.wait != null ? !routine.wait.keepWaiting : Time.time >= routine.until))
                {
                    Step(routine);
                }
            }
            DG.Tweening.Tween.UpdateAll(Time.deltaTime);
            Object.DestroyQueued();
        }

        // Runs frames until no coroutine or tween is left, or for at most maxSeconds of game time.
        public static void RunUntilIdle(float maxSeconds = 600)
        {
            float end = Time.time + maxSeconds;
            do
            {
                Frame();
            }
            while ((routines.Count > 0 || DG.Tweening.Tween.running.Count > 0) && Time.time < end);
        }

        public static void Quit() => Behaviours().ForEach(behaviour => Send(behaviour, "OnApplicationQuit"));

        static List<MonoBehaviour> Behaviours() => Object.scene.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frameCount;
            routine.wait = routine.body.Current as CustomYieldInstruction;
            routine.until = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
        }

        // Unity calls its messages whatever their access, the most derived declaration first.
        internal static void Send(Component target, string message)
        {
            if (!messages.TryGetValue((target.GetType(), message), out MethodInfo method))
            {
                for (Type type = target.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(target.GetType(), message)] = method;
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
