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

        public string name { get { return objectName; } set { objectName = value; } }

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
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go || !go.active) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (c && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // Actually destroys the object (called at the end of the frame).
        internal virtual void DestroyNow() { destroyed = true; }
    }
}
