// Stand-in for UnityScript's dynamic Array (not the real UnityScript.Lang): a list of objects.
using System;
using System.Collections;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public class Array : CollectionBase
    {
        public Array() { }

        public Array(IEnumerable items)
        {
            foreach (object item in items) InnerList.Add(item);
        }

        public Array(params object[] items) { InnerList.AddRange(items); }

        public static implicit operator Array(System.Array array) { return new Array((IEnumerable)array); }

        public int length { get { return Count; } }

        public object this[int index]
        {
            get { return InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public void Add(object value) { InnerList.Add(value); }

        public object Pop()
        {
            object last = InnerList[Count - 1];
            InnerList.RemoveAt(Count - 1);
            return last;
        }

        // A new Array holding this one's items followed by those of each collection given.
        public Array Concat(ICollection value, params object[] items)
        {
            Array result = new Array((IEnumerable)this);
            result.InnerList.AddRange(value);
            foreach (ICollection more in items) result.InnerList.AddRange(more);
            return result;
        }

        public System.Array ToBuiltin(Type type)
        {
            System.Array result = System.Array.CreateInstance(type, Count);
            for (int i = 0; i < Count; i++) result.SetValue(RuntimeServices.Coerce(InnerList[i], type), i);
            return result;
        }
    }
}
