// Stand-in for UnityScript's UnityRuntimeServices (not the real UnityScript.Lang): late-bound
// member reads and calls; a called method that yields starts as a coroutine, as in UnityScript.
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

namespace UnityScript.Lang
{
    public static class UnityRuntimeServices
    {
        public static readonly IEnumerator EmptyEnumerator = new object[0].GetEnumerator();

        public static object GetProperty(object target, string name)
        {
            System.Array array = target as System.Array;
            if (array != null && name == "length") return Extensions.get_length(array);
            return LateBinding.GetValue(target, name);
        }

        public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
        {
            object result = RuntimeServices.Invoke(target, name, args);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && scriptBaseType.IsInstanceOfType(target))
                return ((MonoBehaviour)target).StartCoroutine_Auto(routine);
            return result;
        }
    }
}
