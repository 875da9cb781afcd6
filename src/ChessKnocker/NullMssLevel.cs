/*
 * A level with no content: reading lines does nothing and writing yields an empty list.
 * GetLevelInfo exposes the LevelInfo inherited from the base MssLevel.
 */
using PuzzlePecker;
using static MauiShared.DispatcherTimerX;
using WelmeTor;

namespace ChessKnocker {
    internal class NullMssLevel : MssLevel {
        public NullMssLevel(Diss args, MssLevelProvider provider, LevelCoords lc)
            : base(args, provider, lc) {
        }/// ctor

        protected override void FromLines(Li<string> lines, string typ) {
        }/// FromLines

        protected override Li<string> ToLines() {
            return new Li<string>();
        }/// ToLines

        public Diss GetLevelInfo() {
            return LevelInfo;
        }/// GetLevelInfo

    }/// NullMssLevel
}/// namespace ChessKnocker
