// Stand-in for the in-process UCI engine (namespace IxreLia.MadChess.Engine), an engine program that
// is not part of this project: it reads the app's UCI lines through IConsole.ReadLine (null: nothing
// queued yet) and answers uci, isready, position and go; for "go" it plays one ply deep, a legal move
// of the position by ChessBasis's rules that wins the most material, and prints
// "info depth 1 score cp N" and "bestmove <uci>". Other commands (setoption, ucinewgame) are taken
// and ignored.
using ChessBasis;

namespace IxreLia.MadChess.Engine
{
    internal interface IConsole
    {
        string ReadLine();
        void WriteLine(string line);
    }

    internal static class MadChessProgram
    {
        public static IConsole console;
        public static string _advancedConfigFilename;
        private static readonly Random rand = new();

        public static void MCMain()
        {
            var game = ChessGame.ChessGameFromFen(ChessGame.StartFen);
            while (true)
            {
                var line = console.ReadLine();
                if (line == null)
                {
                    Thread.Sleep(10);
                    continue;
                }
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (w.FirstOrDefault())
                {
                    case "uci": console.WriteLine("id name stand-in"); console.WriteLine("uciok"); break;
                    case "isready": console.WriteLine("readyok"); break;
                    case "quit": return;
                    case "position":
                        int m = Array.IndexOf(w, "moves");
                        game = ChessGame.ChessGameFromFen(w[1] == "fen" ? string.Join(' ', w[2..(m < 0 ? w.Length : m)]) : ChessGame.StartFen);
                        foreach (var uci in m < 0 ? [] : w[(m + 1)..])
                            game.MakeMove(ChessUtilities.MoveFromUci(uci, game.WhoseTurn), true);
                        break;
                    case "go":
                        var best = game.GetValidMoves().Select(mv => (mv, score: Score(game, mv) * 100 + rand.Next(100))).MaxBy(x => x.score);
                        console.WriteLine($"info depth 1 score cp {(best.mv == null ? 0 : best.score / 100)}");
                        console.WriteLine("bestmove " + (best.mv?.ToString() ?? "0000"));
                        break;
                }
            }
        }

        /// <summary>
        /// Material of the mover less the opponent's after the move, in centipawns; mate counts most.
        /// </summary>
        private static int Score(ChessGame game, Move move)
        {
            var after = ChessGame.ChessGameFromFen(game.Fen);
            after.MakeMove(move, false);
            if (after.IsEndOfGame && after.GameState != GameState.Stalemate)
                return 100000;
            int sign = move.Player == Player.White ? 1 : -1;
            return sign * after.Fen.Split(' ')[0].Sum(c => (char.IsUpper(c) ? 1 : -1) * "PNBRQ".IndexOf(char.ToUpperInvariant(c)) switch { 0 => 100, 1 or 2 => 300, 3 => 500, 4 => 900, _ => 0 });
        }
    }
}

namespace IxreLia.MadChess.Engine.Config
{
    /// <summary>
    /// The engine's advanced configuration file; the stand-in reads none of it.
    /// </summary>
    internal class AdvancedConfig
    {
    }
}
