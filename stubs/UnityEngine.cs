// Stand-in for the Unity engine (UnityEngine): objects, components, messages, coroutines, and in
// Host the frame loop that Unity's player runs. Only the members the game, the example and the
// tests call. No editor, renderer or sound here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Gives the name alone. Unity's Object.ToString adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        internal Object Clone() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original) => Host.Copy(original, null);

        public static GameObject Instantiate(GameObject original, Transform parent) => Host.Copy(original, parent);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Host.Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f) => Host.s_Destroys.Add((obj, Time.time + t));

        public static Object FindObjectOfType(Type type) => Host.Components(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => Host.Components(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Prefab;
        bool m_Active = true;

        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_Components.Add(transform);
            Host.s_Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => m_Active;

        public bool activeInHierarchy => m_Active && !m_Destroyed && (transform.m_Parent is null ? !m_Prefab : transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_Active = value;
            Refresh();
        }

        internal void Refresh()
        {
            foreach (var b in GetComponentsInChildren<Behaviour>())
            {
                b.Refresh();
            }
        }

        internal IEnumerable<GameObject> Tree() => transform.m_Children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            // As Unity's serializer does, public arrays and strings start empty rather than null.
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.GetValue(c) == null))
            {
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
            }
            c.gameObject = this;
            m_Components.Add(c);
            (c as Behaviour)?.Refresh();
            return c;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Includes components on inactive child objects, which Refresh relies on. Unity's
        /// parameterless GetComponentsInChildren skips inactive GameObjects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.m_Components.OfType<T>()).ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// In this stub a tag that is not defined simply matches nothing, whereas Unity throws for
        /// a tag missing from its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.s_Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string value) => gameObject.tag == value;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.m_Parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true, m_Awake, m_Live, m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                Refresh();
            }
        }

        internal void Refresh()
        {
            bool active = gameObject.activeInHierarchy;
            if (active && !m_Awake)
            {
                m_Awake = true;
                Host.Send(this, "Awake");
            }
            if (m_Live == (active && m_Enabled)) return;
            m_Live = !m_Live;
            Host.Send(this, m_Live ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = this, m_Routine = routine };
            if (c.Step()) Host.s_Coroutines.Add(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        int m_Frame;
        float m_ResumeTime;

        /// Runs to the next yield; false once the routine is over.
        internal bool Step()
        {
            m_Frame = Time.frameCount;
            if (!m_Routine.MoveNext()) return false;
            // Only WaitForSeconds delays by time here. Any other yielded value, including a
            // Coroutine, resumes on the next frame, whereas Unity waits for a yielded Coroutine to
            // finish.
            m_ResumeTime = m_Routine.Current is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
            return true;
        }

        /// A routine stops with its object; false once it is over.
        internal bool Resume()
        {
            if (!m_Owner || !m_Owner.gameObject.activeInHierarchy) return false;
            return Time.frameCount <= m_Frame || Time.time < m_ResumeTime || Step();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Creates the object without sending Awake or OnEnable, which Unity's
        /// ScriptableObject.CreateInstance does send.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// What Unity's player and editor do: builds prefabs, runs frames, sends messages by name.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        internal static readonly List<Action> s_NextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// An object kept out of the scene: no messages, not found; Instantiate copies it in.
        public static GameObject Prefab(string name) => new GameObject(name) { m_Prefab = true };

        /// Empties the scene and sets the clock back to 0.
        public static void Reset()
        {
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_NextFrame.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Frame(deltaTime);
        }

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var actions = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (var action in actions) action();
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.m_Started && b.m_Live))
            {
                b.m_Started = true;
                Send(b, "Start");
            }
            SendToStarted("Update");
            foreach (var c in s_Coroutines.ToArray().Where(c => !c.Resume())) s_Coroutines.Remove(c);
            foreach (var agent in Live<AI.NavMeshAgent>()) agent.Move(deltaTime);
            foreach (var animator in Live<Animator>()) animator.Advance(deltaTime);
            SendToStarted("LateUpdate");
            foreach (var d in s_Destroys.Where(d => d.time <= Time.time).ToArray())
            {
                s_Destroys.Remove(d);
                Kill(d.obj);
            }
        }

        static void SendToStarted(string message)
        {
            foreach (var b in Live<MonoBehaviour>().Where(b => b.m_Started && b.m_Live)) Send(b, message);
        }

        static T[] Live<T>() where T : Behaviour => Components(typeof(T)).Cast<T>().Where(b => b.m_Live).ToArray();

        internal static IEnumerable<Component> Components(Type type) =>
            s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).Where(type.IsInstanceOfType).ToArray();

        /// Calls the named method, private ones too, as Unity sends its messages.
        public static void Send(Component c, string message)
        {
            if (!s_Methods.TryGetValue((c.GetType(), message), out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                s_Methods[(c.GetType(), message)] = m;
            }
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static void Kill(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject;
            foreach (var c in go ? go.GetComponentsInChildren<Component>() : new[] { (Component)obj })
            {
                if (c is Behaviour b && b.m_Live) Send(c, "OnDisable");
                if (c is Behaviour { m_Awake: true }) Send(c, "OnDestroy");
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            if (!go) return;
            foreach (var g in go.Tree().ToArray())
            {
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }

        /// Copies the object with its children and components; references inside the copied tree
        /// point at the copies, as Unity's Instantiate does.
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component))
            {
                // Only public fields that are neither NonSerialized nor readonly are copied, and a
                // List is shared rather than duplicated. Unity's Instantiate also copies private
                // SerializeField fields and gives the copy its own lists.
                foreach (var f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsNotSerialized && !f.IsInitOnly))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            root.name = original.name + "(Clone)";
            if (parent)
            {
                root.transform.m_Parent = parent;
                parent.m_Children.Add(root.transform);
            }
            root.m_Prefab = false;
            root.Refresh();
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, m_Prefab = true };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.m_Components.Where(c => c is not Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                if (n is Behaviour b) b.m_Enabled = ((Behaviour)c).m_Enabled;
                copy.m_Components.Add(n);
                map[c] = n;
            }
            foreach (var child in original.transform.m_Children)
            {
                var t = CopyTree(child.gameObject, map).transform;
                t.gameObject.m_Prefab = false;
                t.m_Parent = copy.transform;
                copy.transform.m_Children.Add(t);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            if (value is not Array a) return value;
            var array = (Array)a.Clone();
            for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
            return array;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class HideInInspector : Attribute { }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are discarded. Unity's RangeAttribute keeps them in its min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public static class Debug
    {
        static string s_Last;

        // Identical messages in a row are collapsed, as in the console's Collapse view.
        static void Write(System.IO.TextWriter writer, object message)
        {
            var text = message?.ToString();
            if (text == s_Last) return;
            s_Last = text;
            writer.WriteLine(text);
        }

        public static void Log(object message) => Write(Console.Out, message);

        public static void LogError(object message) => Write(Console.Error, message);
    }
}
