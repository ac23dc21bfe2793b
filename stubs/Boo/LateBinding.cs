// Stand-in plumbing for the Boo runtime (not the real Boo.Lang): the reflection lookups behind
// RuntimeServices and UnityRuntimeServices. Members are found by name whatever their access.
using System;
using System.Reflection;
using Boo.Lang.Runtime;

namespace Boo.Lang
{
    internal static class LateBinding
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.Instance | BindingFlags.Static;

        // A System.Type target stands for that type's static members.
        static Type TypeOf(object target) { return target as Type ?? target.GetType(); }
        static object Instance(object target) { return target is Type ? null : target; }

        internal static bool IsNumberType(Type t)
        {
            TypeCode code = Type.GetTypeCode(t);
            return !t.IsEnum && code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        internal static bool IsNumber(object value) { return value != null && IsNumberType(value.GetType()); }

        static MemberInfo FindMember(object target, string name)
        {
            for (Type t = TypeOf(target); t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, Declared) ?? t.GetProperty(name, Declared);
                if (m != null) return m;
            }
            throw new MissingMemberException(TypeOf(target).FullName, name);
        }

        internal static object GetValue(object target, string name)
        {
            MemberInfo m = FindMember(target, name);
            FieldInfo f = m as FieldInfo;
            return f != null ? f.GetValue(Instance(target)) : ((PropertyInfo)m).GetValue(Instance(target));
        }

        internal static void SetValue(object target, string name, object value)
        {
            MemberInfo m = FindMember(target, name);
            FieldInfo f = m as FieldInfo;
            if (f != null)
            {
                f.SetValue(Instance(target), RuntimeServices.Coerce(value, f.FieldType));
                return;
            }
            PropertyInfo p = (PropertyInfo)m;
            p.SetValue(Instance(target), RuntimeServices.Coerce(value, p.PropertyType));
        }

        // The method of that name whose parameters fit args best; on a tie the most derived wins.
        internal static MethodInfo FindMethod(Type type, bool staticOnly, string name, object[] args)
        {
            MethodInfo best = null;
            int bestScore = -1;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || (staticOnly && !m.IsStatic)) continue;
                    int score = Fit(m.GetParameters(), args);
                    if (score > bestScore)
                    {
                        best = m;
                        bestScore = score;
                    }
                }
            return best;
        }

        // -1 when the arguments cannot be passed; higher for closer parameter types.
        static int Fit(ParameterInfo[] parameters, object[] args)
        {
            // Each argument must match one parameter, so a params method matches only when its
            // array is passed as a single argument. Boo's own late binding also gathers loose
            // trailing arguments into that array.
            if (parameters.Length != args.Length) return -1;
            int score = 0;
            for (int i = 0; i < args.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                object a = args[i];
                if (a == null ? p.IsValueType : !(p.IsInstanceOfType(a) || IsNumber(a) && IsNumberType(p))) return -1;
                score += a == null || a.GetType() == p ? 3 : p.IsInstanceOfType(a) ? 2 : 1;
            }
            return score;
        }

        internal static object Call(MethodInfo method, object target, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] coerced = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                coerced[i] = RuntimeServices.Coerce(args[i], parameters[i].ParameterType);
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, coerced, null);
        }

        internal static object Invoke(object target, string name, object[] args)
        {
            MethodInfo m = FindMethod(TypeOf(target), target is Type, name, args);
            if (m == null) throw new MissingMethodException(TypeOf(target).FullName, name);
            return Call(m, Instance(target), args);
        }
    }
}
