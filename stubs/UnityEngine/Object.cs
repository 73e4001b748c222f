// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component, Behaviour, Instantiate's clone, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal bool destroyed;
        readonly int id = ++nextId;

        public virtual string name { get; set; } = "";

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>
        /// Plain reference identity here, so a destroyed object does not equal null through Equals,
        /// unlike the engine, whose Equals gives the same answer as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, Quaternion.identity);
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !PlayerLoop.destroyQueue.Contains(obj))
            {
                PlayerLoop.destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject)
            {
                ((GameObject)obj).DestroyTree();
            }
            else if (obj is Component && !(obj is Transform) && !obj.destroyed)
            {
                ((Component)obj).DestroyComponent();
            }
            else if (!(obj is Component) && !ReferenceEquals(obj, null))
            {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                // A child object here marks its root to be kept; the engine applies this only to
                // root objects and warns for a child.
                go.transform.root.gameObject.keep = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Live objects only: active ones of the scenes and of DontDestroyOnLoad, never assets.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    if (go is T)
                    {
                        found.Add(go as T);
                    }
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool isAsset;
        internal bool keep;
        bool m_Active = true;
        /// <summary>
        /// Any string is accepted here; the engine throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            PlayerLoop.objects.Add(this);
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_Active; } }

        public bool GetActive()
        {
            return m_Active;
        }

        public bool activeInHierarchy
        {
            get { return m_Active && (ReferenceEquals(m_Transform.parent, null) || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active != value)
            {
                m_Active = value;
                PlayerLoop.RefreshTree(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is Transform)
            {
                m_Transform = (Transform)c;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    m_Transform.ReplaceWith(new RectTransform());
                }
                return m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            Component c = (Component)Cloner.Create(type);
            Attach(c);
            if (c is MonoBehaviour)
            {
                PlayerLoop.Refresh((MonoBehaviour)c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components.ToArray())
            {
                if (c is T && !c.destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                list.AddRange(GetComponents<T>());
                foreach (Transform child in m_Transform.children)
                {
                    list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return list.ToArray();
        }

        // OnDisable and OnDestroy run for the whole hierarchy; then it is gone.
        internal void DestroyTree()
        {
            if (destroyed)
            {
                return;
            }
            bool wasActive = m_Active;
            m_Active = false;
            PlayerLoop.RefreshTree(this);
            m_Active = wasActive;
            foreach (Transform child in m_Transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in components.ToArray())
            {
                if (!(c is Transform))
                {
                    c.DestroyComponent();
                }
            }
            destroyed = true;
            m_Transform.destroyed = true;
            m_Transform.SetParent(null, false);
            PlayerLoop.objects.Remove(this);
            PlayerLoop.assets.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal void DestroyComponent()
        {
            if (this is MonoBehaviour)
            {
                PlayerLoop.Retire((MonoBehaviour)this);
            }
            destroyed = true;
            m_GameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (this is MonoBehaviour)
                {
                    PlayerLoop.Refresh((MonoBehaviour)this);
                }
            }
        }
    }

    // Instantiate: a GameObject's hierarchy with its components; their public and [SerializeField]
    // fields are copied, references into the hierarchy point at the clones, and arrays, lists and
    // [Serializable] classes are copied deep.
    static class Cloner
    {
        internal static object Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null)
            {
                // Only a GameObject or a component can be cloned here; the engine can also
                // instantiate other objects such as assets.
                throw new ArgumentException("Only a GameObject or a component can be instantiated: " + original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            PlayerLoop.hold++;
            try
            {
                GameObject clone = CloneObject(source, map);
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                    }
                }
                clone.name = source.name + "(Clone)";
                clone.transform.position = position.HasValue ? position.Value : source.transform.position;
                clone.transform.rotation = position.HasValue ? rotation : source.transform.rotation;
            }
            finally
            {
                PlayerLoop.hold--;
            }
            PlayerLoop.RefreshAll();
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            Transform st = source.transform;
            GameObject go = new GameObject(source.name, st is RectTransform ? new Type[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[st] = go.transform;
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component copy = (Component)Create(c.GetType());
                    if (c is Behaviour)
                    {
                        ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
                    }
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in st.children)
            {
                CloneObject(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return Copyable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        // The engine's own bases keep their state elsewhere; the walk stops at them.
        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true);
                    if (serialized && !f.IsInitOnly && Copyable(f.FieldType))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            object mapped;
            if (value == null || value is Object)
            {
                // A null value stays null in the clone, even for a [Serializable] class field,
                // which the engine's serializer would fill with a new default instance.
                return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string))
            {
                return value;
            }
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList)
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            // A [Serializable] object nested more than eight levels below the component comes out
            // null here; the engine's serializer goes ten levels deep.
            object obj = depth < 8 ? Create(t) : null;
            if (obj != null)
            {
                CopyFields(value, obj, t, map, depth + 1);
            }
            return obj;
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        /// <summary>
        /// Takes one type only; the engine also has overloads for two or three types, kept in
        /// m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is discarded here; the engine keeps it in a public header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        /// <summary>
        /// The height is discarded here; the engine keeps it in a public height field.
        /// </summary>
        public SpaceAttribute(float height)
        {
        }
    }
}
