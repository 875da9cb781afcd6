/*
 * Defines a fixed set of named animation timings in milliseconds, one per entry of Styles, and
 * derives the arrow animation length for a blind mode; the constructor is private, so Styles holds
 * every instance. ToString passes Name through FuncTranslate when that hook is set.
 */
namespace ChessKnocker
{
    using global::ChessBasis;
    using System;

    public class AnimationStyle
    {
        public static Func<string, string> FuncTranslate;
        public readonly string Name;
        private readonly uint arrowMs;
        public readonly int ExercisePointsMs;
        public readonly int LevelPointsMs;
        public readonly uint Id;

        private AnimationStyle(string name, int arrowAnimationMs, int exercisePointsMs, int levelPointsMs)
        {
            Name = name;
            arrowMs = (uint)arrowAnimationMs;
            ExercisePointsMs = exercisePointsMs;
            LevelPointsMs = levelPointsMs;
            // Id reuses the arrow time; the seven arrow times in Styles all differ, so each style
            // has its own Id.
            Id = arrowMs;
        }
        public uint ArrowMs(BlindTyp bt)
        {
            uint ams = arrowMs;
            if (bt == BlindTyp.Blind || bt == BlindTyp.ThreeForthBlind)
            {
                // Example: 1000 ms gives max(10000, 4000) = 10000, 6000 gives 24000, and even the
                // 0 ms style gets 10000 here.
                ams = Math.Max(10000u, 4 * arrowMs);
            }
            else if (bt == BlindTyp.HalfBlind)
            {
                ams = 3 * arrowMs;
            }
            else if (bt == BlindTyp.QuarterBlind)
            {
                ams = 2 * arrowMs;
            }
            return ams;
        }

        public float ArrowEndOpacity(BlindTyp bt) => bt switch
        {
            _ => 0
        };


        public override string ToString() => FuncTranslate is null ? Name : FuncTranslate(Name);

        /// <summary>
        /// Styles at 340 ms or less (0, 50, 100) give 0; 500 ms gives 500.
        /// </summary>
        public uint ResultLabelMs => arrowMs <= 340 ? 0 : arrowMs;

        public static AnimationStyle[] Styles = new AnimationStyle[]
        {
                new AnimationStyle("keine",         0,      0,      0),
                new AnimationStyle("blitzschnell",  50,     33,     75),
                new AnimationStyle("sehr schnell",  100,    75,     150),
                new AnimationStyle("schnell",       500,    250,    500),
                new AnimationStyle("mittel",        1000,   500,    1000),
                new AnimationStyle("langsam",       3000,   1000,   2000),
                new AnimationStyle("sehr langsam",  6000,   1500,   3000)
        };


    }
}
