// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with Unity's null and Instantiate's cloning rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped and no menu is built from it, unlike the Unity editor, which
        /// lists the method under that name.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }

    public class Object
    {
        internal bool destroyed;
        internal float destroyAt = -1;

        public string name { get; set; }

        public override string ToString() => name;

        /// <summary>As in Unity: null equals a destroyed object; two references compare by identity, destroyed or not.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return (ReferenceEquals(a, null) || a.destroyed) && (ReferenceEquals(b, null) || b.destroyed);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return destroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }
            obj.destroyAt = Time.time + t;
            Engine.pendingDestroys.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            // Only GameObjects and components get through this cast; any other Object, such as a
            // Material, fails here, while Unity's Instantiate copies any Object.
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = go.CloneTree(parent, map);
            copy.name = go.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    Cloner.CopyFields(from, (Component)pair.Value, map);
                }
            }
            Engine.Wake(copy);
            return map[original] as Object;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool active = true;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// its tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefab;
            Engine.Track(this);
            AddComponentInternal(new Transform());
            foreach (var type in types)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                Engine.Wake(this);
            }
            else if (was && !activeInHierarchy)
            {
                Engine.Sleep(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            AddComponentInternal(c);
            if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(RectTransform)))
            {
                return c;
            }
            Engine.Wake(this);
            return c;
        }

        internal void AddComponentInternal(Component c)
        {
            c.gameObject = this;
            // The component gets a copy of the object's name when it is added, so renaming the
            // object later does not reach it, unlike Unity, where a component's name is always its
            // GameObject's.
            c.name = name;
            if (c is Transform t)
            {
                if (transform != null)
                {
                    t.TakeOver(transform);
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (destroyed || !includeInactive && !activeInHierarchy)
            {
                return;
            }
            list.AddRange(GetComponents<T>());
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive);
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            bool building = Engine.BuildingPrefab;
            Engine.BuildingPrefab = false;
            var copy = new GameObject(name);
            Engine.BuildingPrefab = building;
            copy.active = active;
            copy.layer = layer;
            copy.tag = tag;
            map[this] = copy;
            foreach (var c in components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component cc;
                if (c is Transform t)
                {
                    cc = t is RectTransform ? new RectTransform() : new Transform();
                    copy.AddComponentInternal(cc);
                    ((Transform)cc).CopyLocal(t);
                }
                else if (c is MonoBehaviour)
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.AddComponentInternal(cc);
                }
                else
                {
                    cc = c.CloneEngineComponent();
                    cc.ResetLifecycle();
                    copy.AddComponentInternal(cc);
                }
                map[c] = cc;
            }
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.children.ToList())
            {
                if (!child.destroyed)
                {
                    child.gameObject.CloneTree(copy.transform, map);
                }
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        /// <summary>
        /// A plain string comparison, so a tag that was never defined just gives false, where Unity
        /// reports an error.
        /// </summary>
        public bool CompareTag(string t) => gameObject.tag == t;

        /// <summary>Engine components copy their whole state into a clone.</summary>
        internal virtual Component CloneEngineComponent() => (Component)MemberwiseClone();

        internal void ResetLifecycle()
        {
            awoken = false;
            started = false;
            destroyed = false;
            destroyAt = -1;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy && this is MonoBehaviour)
                {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(t => t.owner == this && t.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Matches only a direct child's name; Unity also takes a slash-separated path and searches
        /// deeper.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        internal void CopyLocal(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }

        /// <summary>A RectTransform added to an object takes the place of its Transform.</summary>
        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            foreach (var c in old.children)
            {
                children.Add(c);
                c.parentTransform = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>Copies a script's public and [SerializeField] fields into its clone, as Unity serializes them.</summary>
    static class Cloner
    {
        public static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (!(from is MonoBehaviour))
            {
                foreach (var f in AllFields(from.GetType()).Where(f => typeof(Object).IsAssignableFrom(f.FieldType)))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
                return;
            }
            foreach (var f in AllFields(from.GetType()).Where(Serialized))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetCustomAttribute<NonSerializedAttribute>() == null;

        static object Remap(object v, Dictionary<object, object> map) =>
            v != null && map.TryGetValue(v, out var m) ? m : v;

        static object Copy(object v, Dictionary<object, object> map)
        {
            // Delegates are handed over unchanged, so the clone's delegate fields point at the
            // same callbacks; Unity does not serialize delegate fields and leaves them as the
            // clone's own constructor set them.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
            {
                return v;
            }
            if (v is Object)
            {
                return Remap(v, map);
            }
            var type = v.GetType();
            if (type.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Copy(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Copy(item, map));
                }
                return copy;
            }
            // A class without [Serializable] comes back as the same reference, so clone and
            // original share it, whereas Unity does not serialize such a class and the clone keeps
            // what its constructor set.
            if (type.IsValueType || type.GetCustomAttribute<SerializableAttribute>() == null)
            {
                return v;
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                f.SetValue(obj, Serialized(f) ? Copy(f.GetValue(v), map) : f.GetValue(v));
            }
            return obj;
        }
    }
}
