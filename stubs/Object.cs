// Stand-in for the core of the Unity engine: UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, coroutines and the inspector's attributes. Unity can't run here: these
// keep the scene's objects and their state so that the scripts run as Unity would run them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Removes the object (a GameObject with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.toDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Copies the object with its children and components. Serialized fields are copied, and one
        /// that points inside the copied hierarchy points at the copy's own part.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(root, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            copy.name = root.name + "(Clone)";
            foreach (Component c in copy.GetComponentsInChildren<Component>()) Engine.Send(c, "Awake");
            return (T)map[original];
        }

        private static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, activeSelf = src.activeSelf };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.position = src.transform.position;
            g.transform.rotation = src.transform.rotation;
            g.transform.SetParent(parent);
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()), false);
            }
            foreach (Transform child in src.transform.children) Clone(child.gameObject, g.transform, map);
            return g;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field holding an instance of some other class ends up sharing that
                    // instance with the original, whereas Unity gives the copy of a serializable
                    // class instance its own separate object.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mine) ? mine : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform(), false);
            Engine.objects.Add(this);
        }

        /// <summary>In the scene: not destroyed and not part of a prefab.</summary>
        internal bool InScene
        {
            get
            {
                Transform t = transform;
                while (t.parent != null) t = t.parent;
                return !destroyed && !t.gameObject.prefab;
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity, which calls them
        /// on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public bool CompareTag(string other) => tag == other;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T(), InScene);

        internal Component Attach(Component c, bool awake)
        {
            c.gameObject = this;
            components.Add(c);
            if (awake) Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        /// <summary>
        /// Components under inactive children are included, unlike Unity's GetComponentsInChildren,
        /// which by default leaves out inactive GameObjects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>
        /// A tag that no object has gives null here, while Unity throws for a tag that is not
        /// defined in its tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Engine.objects.FirstOrDefault(g => g.tag == tag && g.InScene && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string other) => gameObject.tag == other;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>World position, a 2D rotation about z, and the parent and children.</summary>
    public class Transform : Component
    {
        private Vector3 m_Position;
        private Quaternion m_Rotation = Quaternion.identity;
        private Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Moving a transform moves its children by as much.</summary>
        public Vector3 position
        {
            get => m_Position;
            set
            {
                Vector3 delta = value - m_Position;
                m_Position = value;
                foreach (Transform child in children) child.position += delta;
            }
        }

        /// <summary>
        /// Setting it turns only this transform: children keep their positions and rotations,
        /// unlike Unity, where they turn with the parent.
        /// </summary>
        public Quaternion rotation { get => m_Rotation; set => m_Rotation = value; }

        public Vector3 up
        {
            get
            {
                float z = m_Rotation.eulerAngles.z * Mathf.Deg2Rad;
                return new Vector3(-Mathf.Sin(z), Mathf.Cos(z), 0);
            }
        }

        public Transform parent => m_Parent;

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform p)
        {
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
        }

        /// <summary>
        /// Only a direct child whose name matches exactly is found. A path with slashes, which
        /// Unity follows down the hierarchy, finds nothing here.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool started;
        /// <summary>
        /// Setting it only stores the flag, whereas Unity would also send OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        public void StopAllCoroutines() => coroutines.Clear();

        internal void Resume(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext())
                {
                    c.resumeFrame = Engine.frameCount + 1;
                    c.resumeTime = Time.now + ((c.routine.Current as WaitForSeconds)?.seconds ?? 0);
                    return;
                }
            }
            catch (Exception e)
            {
                Engine.Report(e, this);
            }
            coroutines.Remove(c);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeTime;
    }

    /// <summary>Waits in scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, unlike Unity's RangeAttribute, which keeps them in public min
        /// and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
