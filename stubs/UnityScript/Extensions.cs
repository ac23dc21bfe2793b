// Stand-in for UnityScript's Extensions (not the real UnityScript.Lang): the `length` of a builtin array.
namespace UnityScript.Lang
{
    public static class Extensions
    {
        public static int get_length(System.Array array) { return array.Length; }
    }
}
