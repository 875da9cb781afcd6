using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelmeTor
{
    public static class Ext
    {
        /// <summary>
        /// Splits on any white space, line breaks included, and drops empty words.
        /// </summary>
        public static IEnumerable<string> SplitToWords(string s) => s.SplitToWords();

        public static IEnumerable<string> SplitToWords(this string s, params char[] separators)
            => s.Split(separators.Length == 0 ? null : separators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>
        /// The lines that are not blank, without surrounding white space.
        /// </summary>
        public static IEnumerable<string> SplitToLines(this string s) => s.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        public static bool HasFlag(this int flags, int flag) => (flags & flag) == flag;

        public static bool IsContainedIn<T>(this T item, IEnumerable<T> collection) => collection.Contains(item);

        /// <summary>
        /// The same value for the same string in every run (FNV-1a over the characters).
        /// </summary>
        public static uint Hash(this string s)
        {
            uint h = 2166136261;
            foreach (char c in s)
            {
                h = (h ^ c) * 16777619;
            }
            return h;
        }

        /// <summary>
        /// Keys and values alternate, split at separator, e.g. "N Knight B Bishop"; the only caller
        /// passes no keyValueSeparator.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this string s, string keyValueSeparator, char separator)
        {
            var w = s.SplitToWords(separator).ToLi();
            return Enumerable.Range(0, w.Count / 2).ToDictionary(i => w[2 * i], i => w[2 * i + 1]);
        }

        public static string ToDebug(this object[] objects) => string.Join(", ", objects.Select(o => o?.ToString() ?? "null"));

        /// <summary>
        /// Copies the object and every object that it reaches whose type, or a base type other than
        /// object, is [Serializable] (lists, maps, arrays, levels, puzzles); objects of other types,
        /// such as providers and pages, are shared with the copy.
        /// </summary>
        public static T DeepTClone<T>(this T obj) => (T)DeepClone(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));

        private static bool IsCopied(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                if (t.IsDefined(typeof(SerializableAttribute), false))
                    return true;
            return false;
        }

        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static object DeepClone(object o, Dictionary<object, object> done)
        {
            if (o == null || o is string || o.GetType().IsPrimitive || o.GetType().IsEnum || !IsCopied(o.GetType()))
                return o;
            if (done.TryGetValue(o, out var copy))
                return copy;
            copy = memberwiseClone.Invoke(o, null);
            done[o] = copy;
            if (copy is Array a)
            {
                for (int i = 0; i < a.Length; i++)
                    a.SetValue(DeepClone(a.GetValue(i), done), i);
            }
            else
            {
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, DeepClone(f.GetValue(o), done));
            }
            return copy;
        }
    }

    public static class Helper
    {
        /// <summary>
        /// Surrounding blanks are allowed; text that is not a number gives 0.
        /// </summary>
        public static int ToInt(this string s) => int.TryParse(s?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0;

        public static int ToInt(this double d) => (int)Math.Round(d);

        public static bool ToBool(string s) => s == "T";

        /// <summary>
        /// combine(a, b) for every pair, the first sequence outermost.
        /// </summary>
        public static Li<string> OuterProduct(IEnumerable<string> a, IEnumerable<string> b, Func<string, string, string> combine)
            => a.SelectMany(x => b.Select(y => combine(x, y))).ToLi();

        public static Li<string> OuterProduct(string prefix, IEnumerable<string> suffixes) => OuterProduct([prefix], suffixes, (a, b) => a + b);
    }
}
