// Stand-in for the UnityScript/Boo runtime that code ported from UnityScript calls:
// Boo.Lang.Runtime.RuntimeServices, UnityScript.Lang.Array and UnityScript.Lang.Extensions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static string op_Addition(string a, string b) => a + b;

        /// <summary>
        /// Plain Equals here, so a boxed int and a boxed float of equal value compare unequal,
        /// unlike Boo's runtime, which compares numbers of different types by value.
        /// </summary>
        public static bool EqualityOperator(object a, object b) =>
            ReferenceEquals(a, b) || (a != null && b != null && a.Equals(b));

        public static float UnboxSingle(object o) => Convert.ToSingle(o);

        public static object Coerce(object value, Type toType) =>
            value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
    }
}

namespace UnityScript.Lang
{
    /// <summary>UnityScript's untyped, growable array.</summary>
    public class Array : IEnumerable
    {
        readonly List<object> items = new List<object>();

        public int length => items.Count;

        public object this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public void Add(object item) => items.Add(item);
        public void Remove(object item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);

        /// <summary>A typed .NET array of the items, such as Vector3[] for a mesh.</summary>
        public System.Array ToBuiltin(Type type)
        {
            var result = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
            return result;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public static class Extensions
    {
        public static int get_length(string s) => s.Length;
    }
}
