/*
 * A level whose content is a PuzzleSet. The MssLevel base class works through FromLines and
 * ToLines, and this subclass fills both by passing the work to the puzzle set's own line reader
 * and writer.
 */
#nullable enable
using PuzzlePecker;
using static MauiShared.DispatcherTimerX;
using WelmeTor;
using MauiShared;
#pragma warning disable CS8618 // Non-nullable variable must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.


namespace ChessKnocker {
    internal class PzlMssLevel : MssLevel {

        /// <summary>
        /// The PuzzleSet property returns this same object, so changes made through it change this
        /// level's puzzles.
        /// </summary>
        private readonly PuzzleSet Puzzles;

        internal PzlMssLevel(Diss? args, PuzzleSet puzzles, MssLevelProvider provider, LevelCoords lc)
                : base(args, provider , lc) {
            Puzzles = puzzles;
        }/// ctor

        /// <summary>
        /// Builds a level with null args and an empty PuzzleSet, then calls the inherited Read on
        /// fullPath to fill it.
        /// </summary>
        internal static PzlMssLevel FromFile(string fullPath, MssLevelProvider provider, LevelCoords lc) {
            var result = new PzlMssLevel(null, new(), provider, lc);
            result.Read(fullPath);
            return result;
        }/// FromFile

        public override PuzzlePecker.PuzzleSet PuzzleSet {
            get { return Puzzles; }
        }/// get PuzzleSet

        protected override Li<string> ToLines() {
            return Puzzles.GetLinesForWriting();
        }/// ToLines

        /// <summary>
        /// typ is passed unchanged to the puzzle set.
        /// </summary>
        protected override void FromLines(Li<string> lines, string typ) {
            Puzzles.ReadFromLines(lines, typ);
        }/// FromLines

    }/// class PzlMssLevel
}/// namespace ChessKnocker
