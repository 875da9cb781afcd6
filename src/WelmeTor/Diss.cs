using System.Globalization;

namespace WelmeTor
{
    /// <summary>
    /// A string map kept as "key=value" lines. A missing key reads as null.
    /// </summary>
    public class Diss : Dictionary<string, string>
    {
        public Diss()
        {
        }

        public Diss(string text) : this(text, "")
        {
        }

        public Diss(string text, string prefix)
        {
            FromLines(text.SplitToLines(), prefix);
        }

        public new string this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        /// <summary>
        /// Overwrites an existing key.
        /// </summary>
        public new void Add(string key, string value) => base[key] = value;

        public void Add(string key, int value) => Add(key, value.ToString(CultureInfo.InvariantCulture));

        public void Add(string key, DateTime value) => Add(key, value.ToString("o", CultureInfo.InvariantCulture));

        public int Int(string key) => this[key].ToInt();

        public DateTime DateTime(string key, DateTime defaultValue)
            => System.DateTime.TryParse(this[key], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : defaultValue;

        /// <summary>
        /// Keeps the "key=value" lines whose key starts with prefix, without the prefix.
        /// </summary>
        public void FromLines(IEnumerable<string> lines, string prefix)
        {
            foreach (var line in lines)
            {
                var p = line.Split('=', 2);
                if (p.Length == 2 && p[0].StartsWith(prefix, StringComparison.Ordinal))
                {
                    Add(p[0].Substring(prefix.Length), p[1]);
                }
            }
        }

        /// <summary>
        /// Reads "Key:Value" items; trimChars are trimmed from both sides of key and value.
        /// </summary>
        public void FromLines(IEnumerable<string> lines, string prefix, char[] trimChars)
        {
            foreach (var line in lines)
            {
                var p = line.Split(':', 2);
                if (p.Length == 2 && p[0].StartsWith(prefix, StringComparison.Ordinal))
                {
                    Add(p[0].Substring(prefix.Length).Trim(trimChars), p[1].Trim(trimChars));
                }
            }
        }

        public Li<string> ToLines() => ToLines("");

        /// <summary>
        /// "prefix key=value" lines, sorted by key.
        /// </summary>
        public Li<string> ToLines(string prefix)
            => Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => prefix + k + "=" + base[k]).ToLi();
    }
}
