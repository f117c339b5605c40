// Stand-in for the Unity engine's transforms, box physics and animator (UnityEngine). The host
// gives an Animator its states, as an animator controller would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// World = parent's position + parent's rotation × local; no scale.
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => m_Parent;

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition;
            set => localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// Only a direct child with that exact name is found; Unity's Find also follows a path such
        /// as "a/b" down to grandchildren.
        /// </summary>
        public Transform Find(string n) => m_Children.FirstOrDefault(c => c.name == n);

        /// Keeps the world position and rotation.
        public void SetParent(Transform p)
        {
            var (pos, rot) = (position, rotation);
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            (position, rotation) = (pos, rot);
            gameObject.Refresh();
        }
    }

    public class Collider : Behaviour { }

    /// A box around its transform's position, not rotated.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 Min => transform.position + center - size / 2;
        internal Vector3 Max => transform.position + center + size / 2;
    }

    /// <summary>
    /// Only the hit point; Unity's RaycastHit also reports the collider, the normal and the
    /// distance.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> Boxes => Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled);

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results)
        {
            int count = 0;
            foreach (var box in Boxes.Where(b => count < results.Length))
            {
                var closest = new Vector3(System.Numerics.Vector3.Clamp(position.Num, box.Min.Num, box.Max.Num));
                if (Vector3.Distance(closest, position) <= radius) results[count++] = box;
            }
            return count;
        }

        /// The nearest box the ray enters; boxes holding the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var box in Boxes)
            {
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (origin[i] < box.Min[i] || origin[i] > box.Max[i]) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (box.Min[i] - origin[i]) / d[i], t2 = (box.Max[i] - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > 0f && near <= far && near < best)
                {
                    best = near;
                    hitInfo.point = origin + d * near;
                }
            }
            return best <= maxDistance;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        /// <summary>
        /// Only the bare state name matches; Unity also accepts the name with its layer in front,
        /// as in "Base Layer.Die".
        /// </summary>
        public bool IsName(string name) => m_Name == name;
    }

    /// A state of the host's animator controller: entered by its trigger, back to the default
    /// state after its clip.
    public class AnimatorState
    {
        public readonly string Name, Trigger;
        public readonly float Length;
        public readonly StateMachineBehaviour[] Behaviours;

        public AnimatorState(string name, string trigger, float length, params StateMachineBehaviour[] behaviours)
        {
            (Name, Trigger, Length, Behaviours) = (name, trigger, length, behaviours);
        }
    }

    public class Animator : Behaviour
    {
        /// The controller, shared by copies; each animator makes its own behaviour objects.
        public List<AnimatorState> States = new List<AnimatorState>();
        public float speed = 1f;

        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        Dictionary<AnimatorState, StateMachineBehaviour[]> m_Behaviours;
        AnimatorState m_State;
        float m_Time;

        StateMachineBehaviour[] BehavioursOf(AnimatorState state)
        {
            m_Behaviours ??= States.ToDictionary(s => s, s => s.Behaviours.Select(b => (StateMachineBehaviour)b.Clone()).ToArray());
            return state == null ? Array.Empty<StateMachineBehaviour>() : m_Behaviours[state];
        }

        /// <summary>
        /// Any name is stored; Unity's animator keeps only the parameters its controller defines
        /// and warns about others.
        /// </summary>
        public void SetBool(string name, bool value) => m_Bools[name] = value;

        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var v) && v;

        public void SetTrigger(string name) => m_Triggers.Add(name);

        /// <summary>
        /// The layer index is ignored, as this animator has a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State?.Name, m_Time);

        public T GetBehaviour<T>() where T : StateMachineBehaviour => States.SelectMany(BehavioursOf).OfType<T>().FirstOrDefault();

        internal void Advance(float deltaTime)
        {
            var next = States.FirstOrDefault(s => m_Triggers.Remove(s.Trigger));
            if (next != null) Enter(next);
            if (m_State == null) return;
            m_Time += deltaTime * speed / m_State.Length;
            foreach (var b in BehavioursOf(m_State)) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            if (m_Time >= 1f) Enter(null);
        }

        void Enter(AnimatorState state)
        {
            foreach (var b in BehavioursOf(m_State)) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            (m_State, m_Time) = (state, 0f);
            foreach (var b in BehavioursOf(m_State)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }
    }
}
