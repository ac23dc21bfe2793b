// Stand-in for Unity 3's UnityEngine.Object (not the real engine): destroyed objects compare equal
// to null, Destroy takes effect at the end of the frame, Instantiate clones objects and hierarchies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal float destroyAt = -1;
        private string objectName = "";

        // Assets (materials, textures, clips...) are found by FindObjectsOfType as Unity finds loaded ones.
        public Object()
        {
            if (!(this is GameObject) && !(this is Component)) Engine.assets.Add(this);
        }

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            Component c = original as Component;
            if (c != null) return ((GameObject)Instantiate(c.gameObject)).GetComponent(original.GetType());
            GameObject go = original as GameObject;
            if (go == null) return original.CopyObject();
            GameObject copy = go.CloneHierarchy(null);
            copy.name = go.name + "(Clone)";
            copy.ActivateHierarchy();
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // An asset that is neither a GameObject nor a Component fails the cast to Component
            // here and throws, while Unity clones such an asset as the one-argument Instantiate
            // does, with position and rotation unused.
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = go.CloneHierarchy(null);
            copy.name = go.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.ActivateHierarchy();
            return original is Component ? (Object)copy.GetComponent(original.GetType()) : copy;
        }

        // Shallow copy for assets (materials, clips); subclasses copy what they own.
        internal virtual Object CopyObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            Engine.assets.Add(copy);
            return copy;
        }

        public static void Destroy(Object obj) { Engine.pendingDestroy.Add(obj); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            obj.destroyAt = Time.time + t;
            Engine.timedDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.assets.Where(a => !a.destroyed && type.IsInstanceOfType(a)).ToList();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go || !go.active) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (c && type.IsInstanceOfType(c)) found.Add(c);
            }
            return (Object[])TypedArray(type, found);
        }

        // An array of the asked type, as Unity returns, so callers can cast it to that type's array.
        internal static System.Array TypedArray(Type type, System.Collections.IList items)
        {
            System.Array result = System.Array.CreateInstance(type, items.Count);
            items.CopyTo(result, 0);
            return result;
        }

        // Actually destroys the object (called at the end of the frame).
        internal virtual void DestroyNow()
        {
            destroyed = true;
            Engine.assets.Remove(this);
        }
    }
}
