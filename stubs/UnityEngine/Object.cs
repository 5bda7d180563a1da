// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject, Sprite): a hierarchy of game objects holding
// components, with Instantiate, Destroy and Unity's null comparison of destroyed objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects compare equal to null once destroyed. A GameObject keeps its Transform first in its
    /// component list, and Instantiate, Destroy and AddComponent send the components their messages
    /// by reflection.
    /// </summary>
    public class Object
    {
        private string m_objectName = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_objectName; }
            set { m_objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && this == null; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Deep copy of the original's game object, its children and components, put under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Components are copied member by member, so reference-type fields are shared with the
            // original. No Awake is sent to the copies, whereas Unity runs Awake on the behaviours
            // of an active copy.
            GameObject copy = source.CloneTree(parent);
            copy.name = source.name + "(Clone)";
            if (original is Component comp)
            {
                return (T)(object)copy.m_components[source.m_components.IndexOf(comp)];
            }
            return (T)(object)copy;
        }

        /// <summary>Calls OnDestroy and marks the object destroyed at once; it then equals null.</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToList()) Destroy(child.gameObject);
                foreach (Component comp in go.m_components.ToList()) Destroy(comp);
                go.transform.SetParent(null);
            }
            else if (obj is Component comp)
            {
                comp.SendMessage("OnDestroy");
            }
            // Unity waits until the end of the frame to destroy. Here the object is already
            // detached and equal to null when Destroy returns.
            obj.m_destroyed = true;
        }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal Component CloneComponent() { return (Component)MemberwiseClone(); }

        /// <summary>Called on each component of a copy made by Instantiate.</summary>
        internal virtual void OnCloned() { }

        private static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();

        internal void SendMessage(string method)
        {
            if (!messageMethods.TryGetValue((GetType(), method), out MethodInfo m))
            {
                for (Type t = GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageMethods[(GetType(), method)] = m;
            }
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public MonoBehaviour()
        {
            Host.Register(this);
        }

        /// <summary>Calls the named method of this object (private ones too) at once.</summary>
        public void Invoke(string methodName, float time)
        {
            // The time argument is ignored. Unity calls the method after that many seconds.
            SendMessage(methodName);
        }

        internal override void OnCloned()
        {
            Host.Register(this);
            m_started = false;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        private bool m_active = true;

        public GameObject() : this("New Game Object") { }

        /// <summary>With typeof(RectTransform) among the components the object gets a RectTransform, as in Unity.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            foreach (Type type in components.Where(x => x != typeof(RectTransform) && x != typeof(Transform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)m_components[0]; } }

        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes. No OnEnable or OnDisable is sent, as Unity would send.
        /// </summary>
        public void SetActive(bool value) { m_active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component comp = (Component)Activator.CreateInstance(type);
            comp.m_gameObject = this;
            m_components.Add(comp);
            // Awake is sent even to an inactive object, where Unity waits until activation.
            // OnEnable is never sent.
            comp.SendMessage("Awake");
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T found && c != null) return found;
            }
            return default(T);
        }

        internal GameObject CloneTree(Transform parent)
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.m_components = new List<Component>();
            foreach (Component c in m_components)
            {
                Component cc = c.CloneComponent();
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
            }
            copy.transform.m_children = new List<Transform>();
            copy.transform.m_parent = null;
            copy.transform.SetParent(parent);
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.CloneTree(copy.transform);
            }
            foreach (Component cc in copy.m_components) cc.OnCloned();
            return copy;
        }
    }
}
