using System.Collections.ObjectModel;

namespace WelmeTor
{
    /// <summary>
    /// The list used throughout the app.
    /// </summary>
    public class Li<T> : List<T>
    {
        public Li()
        {
        }

        public Li(IEnumerable<T> items) : base(items)
        {
        }

        public bool IsEmpty => Count == 0;
    }

    /// <summary>
    /// A read-only list, made with ToLiro.
    /// </summary>
    public class Liro<T> : ReadOnlyCollection<T>
    {
        public Liro(IList<T> items) : base(items)
        {
        }
    }

    public static class LiExtensions
    {
        public static Li<T> ToLi<T>(this IEnumerable<T> items) => new Li<T>(items);

        public static Liro<T> ToLiro<T>(this IEnumerable<T> items) => new Liro<T>(items.ToList());
    }
}
