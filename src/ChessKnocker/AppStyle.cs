/*
 * Describes the app variants and how build information is read. Each AppStyle holds a name, short
 * code, directory prefix, feature flags and board numbers. One static array lists the variants,
 * and Current selects one of them. The version text comes from the assembly's informational
 * version, is cached, and is joined to the current code in KürzelAndVersion.
 * DateFromKürzelAndVersion and DateFromVersion parse that text back into a date.
 */
namespace ChessKnocker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Microsoft.Maui.Controls;
    using static WelmeTor.LiExtensions;
    using static System.Globalization.DateTimeStyles;

    internal class AppStyle
        {
        /// <summary>
        /// Bit values, so several features can be combined with | and tested with HasFlag.
        /// </summary>
        [Flags]
        internal enum Flags
            {
            None = 0,
            HasDescription = 1,
            HasPlayBot = 2,
            HasMadChess = 4,
            HasQuarterBlind = 8,
            HasHalfBlind = 16,
            HasBlind = 32,
            HasThreeForthBlind = 64,
            }

        private static string? version;
        private static DateTime? buildDate;
        internal readonly Flags MyFlags;
        internal readonly WelmeTor.Liro<int> BrettNummern;
        internal static string KürzelAndVersion => $"{Current.Kürzel}-{VersionNumber}";
        /// <summary>
        /// Computed on first read and cached, so the assembly is only queried once.
        /// </summary>
        internal static string VersionNumber =>
            version ??= GetBuildDate(Assembly.GetExecutingAssembly());

        internal static DateTime BuildDate
            {
            get
                {
                // Parsed once and cached; text that cannot be parsed yields the fixed fallback
                // date from DateFromVersion.
                if (buildDate == null)
                    {
                    string bs = GetBuildDate(Assembly.GetExecutingAssembly());
                    buildDate = DateFromVersion(bs);
                    }
                return buildDate.Value;
                }
            }

        public static DateTime DateFromKürzelAndVersion(string kürzelAndVersion)
            {
            string bd = "";
            // The greedy `.*-` runs to the last hyphen, so "SG-42" yields "42". With no hyphen the
            // match fails and the empty string is parsed, giving the fallback date.
            var m = Regex.Match(kürzelAndVersion, @"(?:.*-)(.*)");
            if (m.Success)
                bd = m.Groups[1].Value;
            return DateFromVersion(bd);
            }

        public static DateTime DateFromVersion(string bd)
            {
            // Accepts only a six-digit date or a date with a T and four-digit time. Anything else,
            // including "--" from GetBuildDate, gives the fixed fallback.
            if (!DateTime.TryParseExact(bd, ["yyMMdd", "yyMMddTHHmm"], CultureInfo.InvariantCulture, None, out DateTime d))
                d = DateTime.ParseExact("180411", "yyMMdd", CultureInfo.InvariantCulture);
            return d;
            }

        internal readonly string Name;
        internal readonly string Kürzel;
        internal readonly string DirPrefix;
        internal readonly bool HasDescriptionPerSquare;
        internal readonly bool HasPlayBot;
        internal readonly bool HasMadChess;
        internal readonly bool HasBlindfold1;
        internal readonly bool HasBlindfold2;
        internal readonly bool HasBlindfold3;

        protected AppStyle(string name, string kürzel, string dirPrefix, Flags flags = Flags.None, string brettNummern = "1")
            {
            MyFlags = flags;
            Name = name;
            Kürzel = kürzel;
            DirPrefix = dirPrefix;
            // Split() with no arguments splits on whitespace, so "1 2" gives two board numbers.
            BrettNummern = brettNummern.Split().Select(i => WelmeTor.Helper.ToInt(i)).ToLiro();
            HasDescriptionPerSquare = MyFlags.HasFlag(Flags.HasDescription);
            HasPlayBot = MyFlags.HasFlag(Flags.HasPlayBot);
            HasMadChess = MyFlags.HasFlag(Flags.HasMadChess);
            }

            private static AppStyle[] Styles =
            [
            new ("Schachbär", "SB", "B", Flags.HasDescription | Flags.HasPlayBot | Flags.HasMadChess | Flags.HasQuarterBlind | Flags.HasHalfBlind | Flags.HasBlind | Flags.HasThreeForthBlind, "1"),
            new GabelAppStyle("~Springergabel", "SG", "S", Flags.None),
            new GabelAppStyle("~Damengabel", "DG", "D", Flags.None),
            new GabelAppStyle("~Läufergabel", "LG", "L", Flags.None),
            new GabelAppStyle("~Turmgabel", "TG", "T", Flags.None)
            ];
        /// <summary>
        /// Starts as the second entry, a GabelAppStyle, not the first.
        /// </summary>
        internal static AppStyle Current = Styles[1];

        protected static Random rand = new();

        /// <summary>
        /// Subclasses may override this. The base version uses only the level name and ignores the
        /// board style.
        /// </summary>
        public virtual LevelDescription GetLevelDescription(IMssLevelInfo level, VisualElement any, BoardStyle bs)
            => LevelDescription.Get(level.Name, any);

        private static string GetBuildDate(Assembly assembly)
            {
            // "--" is returned when the attribute, its text or the "+build" marker is missing.
            var b = "--";
            try
                {
                var attribute = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                if (attribute?.InformationalVersion != null)
                    {
                    var value = attribute.InformationalVersion;
                    var index = value.IndexOf("+build");
                    // index > 0 also skips a marker at position zero. "2.1+build42" yields "42".
                    if (index > 0)
                        {
                        b = value[(index + "+build".Length)..];
                        }
                    }
                }
            catch (Exception ex)
                {
                WelmeTor.ExLogger.Instance.LogException(ex);
                }
            return b;
            }

        /// <summary>
        /// rand.Next(3) returns 0 to 2, so each read gives a new value from 3 to 5.
        /// </summary>
        protected internal virtual int MaxOpenLevelDiff => 3 + rand.Next(3);
        }
}
