/*
 * Runs a game between a human and a chess engine. The constructor starts the shared HiLevelMci
 * instance and configures it from the engine's Personality. It also creates a clock from the time
 * control, builds the board from a FEN, and gives White and Black their personalities according to
 * the engine's colour. BestMove is called on the engine's turn: it takes a book move from the
 * personality if one exists, otherwise it asks the engine. It then plays the move and starts the
 * clock for the side now to move.
 */
using System;
using System.Threading.Tasks;
using WelmeTor;
using ChessBasis;

namespace ChessKnocker {
    internal class MssEngineGame {
        private readonly HiLevelMci Mci;
        private readonly IEngineGameGrafik Grafik;
        public readonly Personality Pers;
        public readonly ChessWatch ChessWatch;
        public readonly Player EngineColor;
        public readonly Player HumanColor;
        public readonly ChessGame Board;
        public readonly BlindTyp BlindTyp;

        /// <summary>
        /// engineColor defaults to Black, so the human plays White. A null startPosFen means the
        /// standard start position. The shared engine is started with baseDir before the config
        /// file, the Elo limit and the hash are applied.
        /// </summary>
        public MssEngineGame(
            string baseDir,
            IEngineGameGrafik grafik,
            Personality pers,
            IPersonality humanPers,
            Zeitkontrolle zk,
            BlindTyp blindTyp,
            Player engineColor = Player.Black,
            string startPosFen = null
        ) {
            ExLogger.Instance.LogInfo($"MssEngineGame.kk Pers={pers} Zk={zk}, Blind={blindTyp}");
            BlindTyp = blindTyp;
            Grafik = grafik;
            Pers = pers;
            Mci = HiLevelMci.Instance;
            Mci.Start(baseDir);
            Mci.SetAdvancedConfigFile(Pers.ConfigFileName);
            Mci.SetUciEloLimit(Pers.InnerElo);
            Mci.SetHash(Pers.Hash);
            EngineColor = engineColor;
            HumanColor = ChessUtilities.Opponent(EngineColor);
            ChessWatch = new ChessWatch(zk);
            if (startPosFen == null) {
                startPosFen = ChessGame.StartFen;
            }
            Board = ChessGame.ChessGameFromFen(startPosFen);
            // One side gets the engine personality and the other gets humanPers. For example,
            // engineColor White gives WhitePers=pers and BlackPers=humanPers.
            if (EngineColor == Player.White) {
                WhitePers = pers;
            } else {
                WhitePers = humanPers;
            }
            if (EngineColor == Player.Black) {
                BlackPers = pers;
            } else {
                BlackPers = humanPers;
            }
        }/// ctor

        private static readonly Random rand = new();

        public IPersonality WhitePers { get; private set; }
        public IPersonality BlackPers { get; private set; }

        /// <summary>
        /// Personality name, three spaces, then its OuterElo in parentheses.
        /// </summary>
        public string HeaderText { get { return $"{Pers.Name}   ({Pers.OuterElo})"; } }

        /// <summary>
        /// If it is not the engine's turn, this logs an error and returns null without touching the
        /// clock. The clock starts for the engine before the book lookup, and the engine search
        /// receives the same ChessWatch.
        /// </summary>
        public async Task<Move> BestMove() {
            if (Board.WhoseTurn != EngineColor) {
                ExLogger.Instance.LogError("Calling BestMove with wrong color.");
                return null;
            }
            ChessWatch.StartClockFor(Board.WhoseTurn);
            var eb = Pers.GetBookMove(Board);
            var moveFrom = "Calc";
            if (eb == null) {
                eb = await Mci.BestMove(Board, ChessWatch);
            } else {
                moveFrom = "Book";
            }
            ExLogger.Instance.LogInfo($"{moveFrom} Move={eb}");
            // If the game has already ended, the chosen move is still returned, but it is not
            // played and the clock is not switched.
            if (!Board.IsEndOfGame) {
                Board.MakeMove(eb, true);
                ChessWatch.StartClockFor(Board.WhoseTurn);
            }
            return eb;
        }/// BestMove

        public void EvtDestroying() {
        }//EvtDestroying

        /// <summary>
        /// Read straight from the shared engine instance; this class stores no score of its own.
        /// </summary>
        public int EngineScoreCp {
            get { return Mci.EngineScoreCp; }
        }
    }
}/// namespace ChessKnocker
