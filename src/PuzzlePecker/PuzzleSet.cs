using System.Text.RegularExpressions;
using WelmeTor;
using ChessBasis;

namespace PuzzlePecker {
    /// <summary>
    /// The puzzles of a level, one stored line each.
    /// </summary>
    [Serializable]
    public class PuzzleSet {
        public Li<PuzzleBase> Puzzles { get; } = new();

        /// <summary>
        /// typ "welrelorPzl" reads question puzzles, any other lichess puzzles.
        /// </summary>
        public void ReadFromLines(Li<string> lines, string typ) {
            Puzzles.AddRange(lines.Where(l => !string.IsNullOrWhiteSpace(l))
                .Select(l => typ == "welrelorPzl" ? new WelrelorPuzzleBase(l, 0) : new PuzzleBase(l, 0)));
        }/// ReadFromLines

        public Li<string> GetLinesForWriting() => Puzzles.Select(p => p.ToLine()).ToLi();

        /// <summary>
        /// The puzzles whose whole id matches the pattern.
        /// </summary>
        public Li<PuzzleBase> FindPuzzleById(string regex, bool shallIgnoreCase)
            => Puzzles.Where(p => Regex.IsMatch(p.LichessId, $"^(?:{regex})$", shallIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None)).ToLi();

        public void Clear() => Puzzles.Clear();

        public void AddRange(IEnumerable<PuzzleBase> puzzles) => Puzzles.AddRange(puzzles);
    }/// class PuzzleSet
}/// namespace PuzzlePecker
