/*
 * Sends timestamped log lines tagged I, E or X to the debug output through one shared logger,
 * totals time per named section in a static map of stopwatches guarded by a lock, and groups
 * values under keys in a map of lists. Next relies on the name that Start recorded last.
 */
using System.Diagnostics;

namespace WelmeTor
{
    /// <summary>
    /// The app's log: lines go to the debug output.
    /// </summary>
    public class ExLogger
    {
        public static ExLogger Instance { get; } = new ExLogger();

        private ExLogger()
        {
        }

        public void LogInfo(string message) => Write("I", message);

        public void LogError(string message) => Write("E", message);

        public void LogException(Exception ex) => Write("X", ex.ToString());

        public void LogException(string where, Exception ex) => Write("X", where + ": " + ex);

        /// <summary>
        /// Debug.WriteLine is left out of builds without the DEBUG symbol, so those builds write no
        /// log lines.
        /// </summary>
        private static void Write(string level, string message) => Debug.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {message}");
    }

    /// <summary>
    /// Named timers that add up the time spent in a section of code.
    /// </summary>
    public static class Stopwatches
    {
        private static readonly Dictionary<string, Stopwatch> watches = new();
        private static string current;

        public static void Start(string name)
        {
            lock (watches)
            {
                // A watch is created on first use and only resumed after that, so time adds up:
                // started, stopped after 2 s, then started and stopped after 3 s more, it holds 5
                // s.
                if (!watches.TryGetValue(name, out var w))
                    watches[name] = w = new Stopwatch();
                w.Start();
                current = name;
            }
        }

        public static void Stop(string name)
        {
            lock (watches)
            {
                // An unknown name is ignored, and current keeps the name it had.
                if (watches.TryGetValue(name, out var w))
                    w.Stop();
            }
        }

        /// <summary>
        /// Stops the section started last and starts the named one.
        /// </summary>
        public static void Next(string name)
        {
            if (current != null)
                Stop(current);
            Start(name);
        }
    }

    public class Multimap<TKey, TValue>
    {
        private readonly Dictionary<TKey, Li<TValue>> dict = new();

        public IEnumerable<TKey> Keys => dict.Keys;

        public void Add(TKey key, TValue value)
        {
            if (!dict.TryGetValue(key, out var values))
                dict[key] = values = new Li<TValue>();
            // Duplicate values are kept, and Contains answers false for a key never added.
            values.Add(value);
        }

        public bool Contains(TKey key, TValue value) => dict.TryGetValue(key, out var values) && values.Contains(value);

        /// <summary>
        /// The list handed out is the stored one, so changing it changes the map.
        /// </summary>
        public bool TryGetValues(TKey key, out Li<TValue> values) => dict.TryGetValue(key, out values);
    }
}
