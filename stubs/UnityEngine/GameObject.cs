// Stand-in for Unity 3's GameObject and Component (not the real engine): components, the Unity 3
// activation model (each object's own `active`), Awake/OnEnable/OnDisable/OnDestroy, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool isActive = true;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { go = this });
            Engine.objects.Add(this);
        }

        private GameObject(bool clone) { }

        public Transform transform { get { return (Transform)components[0]; } }
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// The setter takes any string here, while Unity throws for a tag that is not defined in
        /// its tag manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        /// <summary>
        /// A tag that is not defined just compares unequal here, while Unity reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string tag) { return tagName == tag; }

        public bool active
        {
            get { return isActive; }
            set
            {
                if (value == isActive) return;
                isActive = value;
                if (value) Activate(); else Deactivate();
            }
        }

        public void SetActiveRecursively(bool state)
        {
            // As Unity 3: the children first, the object itself last.
            foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
            active = state;
        }

        internal void Activate()
        {
            foreach (Component c in components.ToArray()) c.OnActivated();
        }

        // Out of the scene, active but not woken: a prefab asset.
        internal void MakePrefab(bool root = true)
        {
            if (root) isActive = true;
            Engine.objects.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.MakePrefab(false);
        }

        // A clone wakes every active object of its hierarchy.
        internal void ActivateHierarchy()
        {
            if (isActive) Activate();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.ActivateHierarchy();
        }

        void Deactivate()
        {
            foreach (Component c in components.ToArray()) c.OnDeactivated();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            if (isActive) c.OnActivated();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public Component GetComponentInChildren(Type type)
        {
            if (isActive)
            {
                Component c = GetComponent(type);
                if (c) return c;
            }
            foreach (Transform child in transform.children)
            {
                Component c = child.gameObject.GetComponentInChildren(type);
                if (c) return c;
            }
            return null;
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            CollectComponents(type, found);
            return (Component[])TypedArray(type, found);
        }

        void CollectComponents(Type type, List<Component> found)
        {
            if (isActive) found.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (Transform child in transform.children) child.gameObject.CollectComponents(type, found);
        }

        // Sends a message to every script on this object; methods returning IEnumerator run as coroutines.
        internal void Message(string method, params object[] args)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb && isActive) mb.Call(method, args);
            }
        }

        internal GameObject CloneHierarchy(Transform parent, Dictionary<Object, Object> map = null)
        {
            bool top = map == null;
            if (top) map = new Dictionary<Object, Object>();
            GameObject copy = new GameObject(true) { name = name, layer = layer, tagName = tagName, isActive = isActive };
            map[this] = copy;
            foreach (Component c in components)
            {
                if (c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            Engine.objects.Add(copy);
            Transform t = copy.transform;
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            foreach (Transform child in transform.children) child.gameObject.CloneHierarchy(t, map);
            if (top)
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component) ((Component)pair.Key).CopyFieldsTo((Component)pair.Value, map);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Transform t = transform;
            foreach (Transform child in t.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) c.DestroyNow();
            destroyed = true;
            Engine.objects.Remove(this);
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Transform transform { get { return go.transform; } }
        public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
        public Light light { get { return go.GetComponent<Light>(); } }
        public GUITexture guiTexture { get { return go.GetComponent<GUITexture>(); } }
        public ConstantForce constantForce { get { return go.GetComponent<ConstantForce>(); } }
        public Collider collider { get { return go.GetComponent<Collider>(); } }
        public Camera camera { get { return go.GetComponent<Camera>(); } }
        public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
        public Animation animation { get { return go.GetComponent<Animation>(); } }
        /// <summary>
        /// Unity's Component.tag can also be set; here it is read-only.
        /// </summary>
        public string tag { get { return go.tag; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
        public bool CompareTag(string tag) { return go.CompareTag(tag); }

        /// <summary>
        /// A message that no method receives is dropped silently here, while Unity's SendMessage by
        /// default reports an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value) { go.Message(methodName, value); }

        internal virtual void OnActivated() { }
        internal virtual void OnDeactivated() { }

        // What Instantiate copies: a script's serialized fields (public ones), a built-in component's state.
        internal void CopyFieldsTo(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool script = t.Assembly != typeof(Component).Assembly;
                if (!script && (t == typeof(MonoBehaviour) || t == typeof(Transform))) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked SerializeField are skipped here, though Unity
                    // serializes them. Public readonly fields are copied here, though Unity does
                    // not serialize them.
                    if (script && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute)) || !Serialized(f.FieldType))) continue;
                    f.SetValue(copy, Remap(f.GetValue(this), map));
                }
            }
            copy.AfterCopy();
        }

        // What Unity serializes: values, strings, Objects, arrays and Lists of them, serializable classes
        // (the engine's own among them) but no other collections; the rest keeps the clone's initial value.
        static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            // Any value type passes here, and so does an array or List whose elements are arrays
            // or Lists. Unity serializes neither a struct without Serializable nor nested arrays
            // or lists.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t != typeof(object) && (t.IsSerializable || t.Assembly == typeof(Object).Assembly) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Arrays, lists and serializable classes are copied by value; references into the cloned
        // hierarchy point at the clone's parts.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is System.Array || value is IList && value.GetType().IsGenericType)
            {
                IList list = value is System.Array ? (IList)((System.Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                for (int i = 0; i < list.Count; i++) list[i] = Remap(list[i], map);
                return list;
            }
            if (!Serialized(value.GetType())) return value;
            object copy = memberwiseClone.Invoke(value, null);
            for (Type t = value.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Remap(f.GetValue(copy), map));
            return copy;
        }

        // As Unity's serializer leaves a script: no serialized string, array, list or class field is null.
        internal void FillSerialized()
        {
            for (Type t = GetType(); t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    Type type = f.FieldType;
                    if (f.GetValue(this) != null || f.IsDefined(typeof(NonSerializedAttribute)) || !Serialized(type) || typeof(Object).IsAssignableFrom(type)) continue;
                    if (type == typeof(string)) f.SetValue(this, "");
                    else if (type.IsArray) f.SetValue(this, System.Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null) f.SetValue(this, Activator.CreateInstance(type, true));
                }
        }

        // A built-in component that owns collections gives the copy its own here.
        internal virtual void AfterCopy() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            OnDeactivated();
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (go != null && go.active) EnabledChanged(value);
            }
        }

        internal virtual void EnabledChanged(bool value) { }
    }
}
