using WelmeTor;
using ChessBasis;

namespace PuzzlePecker {
    public enum PuzzleType { LichessPuzzle, WelrelorPuzzle }

    /// <summary>
    /// A puzzle to play: the position before the opponent's move, then the moves, the opponent's
    /// move first and the solution after it.
    /// </summary>
    public class LichessPuzzle {
        public LichessPuzzle(PuzzleBase puba) {
            PuzzleType = PuzzleType.LichessPuzzle;
            Fen = puba.Field(1);
            Motifs = puba.Tags.ToLiro();
            Moves = new Li<Move>();
            var board = string.IsNullOrEmpty(Fen) ? null : ChessGame.ChessGameFromFen(Fen);
            foreach (var uci in puba.Field(2).SplitToWords()) {
                var move = ChessUtilities.MoveFromUci(uci, board.WhoseTurn);
                if (!board.MakeMove(move, true)) {
                    ExLogger.Instance.LogError($"Illegal move {uci} in {puba.LichessId}");
                    break;
                }
                Moves.Add(move);
            }
        }/// ctor

        public string Fen { get; protected set; }
        public Li<Move> Moves { get; protected set; }
        public Liro<string> Motifs { get; protected set; }
        public PuzzleType PuzzleType { get; protected set; }
        /// <summary>
        /// Null for a puzzle solved by moves alone.
        /// </summary>
        public virtual Question Question => null;
    }/// class LichessPuzzle
}/// namespace PuzzlePecker
