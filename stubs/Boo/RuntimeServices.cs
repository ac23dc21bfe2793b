// Stand-in for Boo's RuntimeServices (not the real Boo.Lang): the late-bound operations that the
// decompiled UnityScript calls, done by reflection.
using System;
using System.Numerics;
using System.Reflection;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs == rhs) return true;
            // A destroyed UnityEngine.Object equals null.
            if ((lhs == null || lhs is UnityEngine.Object) && (rhs == null || rhs is UnityEngine.Object))
                return (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
            if (lhs == null || rhs == null) return false;
            if (LateBinding.IsNumber(lhs) && LateBinding.IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            return lhs.Equals(rhs);
        }

        public static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool) return (bool)value;
            if (value is UnityEngine.Object) return (UnityEngine.Object)value;
            if (value is string) return ((string)value).Length > 0;
            if (LateBinding.IsNumber(value)) return Convert.ToDouble(value) != 0;
            return true;
        }

        public static bool UnboxBoolean(object value) { return Convert.ToBoolean(value); }

        public static float UnboxSingle(object value) { return Convert.ToSingle(value); }

        public static int UnboxInt32(object value) { return Convert.ToInt32(value); }

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            if (LateBinding.IsNumber(value) && LateBinding.IsNumberType(toType)) return Convert.ChangeType(value, toType);
            MethodInfo conversion = FindConversion(value.GetType(), value, toType) ?? FindConversion(toType, value, toType);
            if (conversion == null) throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
            return conversion.Invoke(null, new object[] { value });
        }

        static MethodInfo FindConversion(Type declaring, object value, Type toType)
        {
            foreach (MethodInfo m in declaring.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == toType
                    && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                    return m;
            return null;
        }

        // target.name[args]
        public static object GetSlice(object target, string name, object[] args)
        {
            object value = LateBinding.GetValue(target, name);
            System.Array array = value as System.Array;
            if (array == null) return Invoke(value, "get_Item", args);
            return array.GetValue(System.Array.ConvertAll<object, int>(args, UnboxInt32));
        }

        public static object Invoke(object target, string name, object[] args)
        {
            return LateBinding.Invoke(target, name, args);
        }

        public static object SetProperty(object target, string name, object value)
        {
            LateBinding.SetValue(target, name, value);
            return value;
        }

        public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
        {
            if (LateBinding.IsNumber(lhs) && LateBinding.IsNumber(rhs))
            {
                if (lhs is double || rhs is double) return Apply(operatorName, Convert.ToDouble(lhs), Convert.ToDouble(rhs));
                if (lhs is float || rhs is float) return Apply(operatorName, Convert.ToSingle(lhs), Convert.ToSingle(rhs));
                // Any numeric pair with no double or float, long and decimal included, is computed
                // as Int32 in this stub, whereas Boo keeps 64-bit arithmetic for long operands.
                return Apply(operatorName, Convert.ToInt32(lhs), Convert.ToInt32(rhs));
            }
            if (operatorName == "op_Addition" && (lhs is string || rhs is string)) return string.Concat(lhs, rhs);
            object[] args = { lhs, rhs };
            MethodInfo op = LateBinding.FindMethod(lhs.GetType(), true, operatorName, args)
                ?? LateBinding.FindMethod(rhs.GetType(), true, operatorName, args);
            if (op == null) throw new MissingMethodException(lhs.GetType().FullName, operatorName);
            return LateBinding.Call(op, null, args);
        }

        static object Apply<T>(string operatorName, T a, T b) where T : INumber<T>
        {
            // For numbers, only these five operators are handled in this stub. Any other, such as
            // division, modulus or the or-equal comparisons, throws NotSupportedException, while
            // Boo's runtime computes them.
            switch (operatorName)
            {
                case "op_Addition": return a + b;
                case "op_Subtraction": return a - b;
                case "op_Multiply": return a * b;
                case "op_LessThan": return a < b;
                case "op_GreaterThan": return a > b;
            }
            throw new NotSupportedException(operatorName);
        }

        public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
    }
}
