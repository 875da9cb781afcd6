/*
 * Stores settings in one text file by joining each section and key into a single composite key
 * with a fixed separator. Every write loads the whole file, or empty text if it is absent, into a
 * Diss, adds the composite key and value, and rewrites all lines. Every read loads the file,
 * passes the section prefix to Diss.FromLines, then looks up the plain key. Typed overloads
 * convert through strings: booleans as "T"/"F", dates as yyyyMMddTHHmm in invariant culture, and
 * subkeys joined to the key with a dot. Only the file path persists between calls.
 */
using System;
using System.Globalization;
using System.IO;

namespace WelmeTor
{
    public class IniFile
    {
        /// <summary>
        /// Used both by GetKey for writes and as the prefix for reads, so the two match; for
        /// example, section "Net" and key "Port" become "Net~+-Port".
        /// </summary>
        const string sectionKeySeparator = "~+-";
        string FullPath;

        public IniFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public void WriteValue(string section, string key, string value)
        {
            // A missing file counts as empty content, so the first write creates it.
            Diss d = new Diss(File.Exists(FullPath) ? File.ReadAllText(FullPath) : "");

            string k = GetKey(section, key);

            d.Add(k, value);

            // The whole file is rewritten for each single value written.
            File.WriteAllLines(FullPath, d.ToLines());
        }

        public void WriteValue(string section, string key, int value)
        {
            WriteValue(section, key, value.ToString());
        }

        public void WriteValue(string section, string key, uint value)
        {
            WriteValue(section, key, value.ToString());
        }

        public void WriteValue(string section, string key, bool b)
        {
            WriteValue(section, key, b ? "T" : "F");
        }

        public void WriteValue(string section, string key, DateTime d)
        {
            // Minute precision, so seconds and finer parts are lost when the value is read back.
            WriteValue(section, key, d.ToString("yyyyMMddTHHmm", CultureInfo.InvariantCulture));
        }

        public void WriteValue(string section, string key, string subkey, string value)
        {
            WriteValue(section, key + "." + subkey, value);
        }

        public void WriteLines(string section, Li<string> lines, char keyValueSeparator = '=')
        {
            foreach (string line in lines)
            {
                // Splits into at most two parts, so "a=b=c" gives key "a" and value "b=c"; a line
                // without the separator gets an empty value.
                var p = line.Split(keyValueSeparator, 2).ToLi();
                if (p.Count == 1)
                {
                    p.Add("");
                }
                WriteValue(section, p[0], p[1]);
            }
        }

        public Diss ReadSectionAsDiss(string section)
        {
            var d = new Diss();

            if (File.Exists(FullPath))
            {
                var a = File.ReadAllLines(FullPath);
                var s = section + sectionKeySeparator;

                d.FromLines(a, s);
            }

            return d;
        }

        public Li<string> ReadSection(string section)
        {
            return ReadSectionAsDiss(section).ToLines();
        }

        public int ReadValue(string section, string key, int defaultValue)
        {
            return Helper.ToInt(ReadValue(section, key, defaultValue.ToString()));
        }

        public DateTime ReadValue(string section, string key, DateTime defaultValue)
        {
            // The default is formatted the same way, but a stored value in any other format makes
            // ParseExact throw.
            return DateTime.ParseExact(
                ReadValue(section, key, defaultValue.ToString("yyyyMMddTHHmm", CultureInfo.InvariantCulture)),
                "yyyyMMddTHHmm",
                CultureInfo.InvariantCulture);
        }

        public string ReadValue(string section, string key, string defaultValue)
        {
            if (File.Exists(FullPath))
            {
                var a = File.ReadAllLines(FullPath);
                var s = section + sectionKeySeparator;

                var d = new Diss();
                d.FromLines(a, s);

                // Looks up the key without the section prefix that was passed to FromLines.
                return d.ContainsKey(key) ? d[key] : defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public bool ReadValue(string section, string key, bool defaultVal)
        {
            // The default is encoded as "T"/"F", the same form the bool WriteValue stores.
            return Helper.ToBool(ReadValue(section, key, defaultVal ? "T" : "F"));
        }

        string GetKey(string section, string key)
        {
            return section + sectionKeySeparator + key;
        }

        public string ReadValue(string section, string key, string subkey, string defaultValue)
        {
            // Uses the same dot join as the subkey WriteValue, so both address the same entry.
            return ReadValue(section, key + "." + subkey, defaultValue);
        }
    }
}
