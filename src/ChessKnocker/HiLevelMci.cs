/*
 * Connects the app to a chess engine that runs in-process on a background thread and talks in UCI
 * text lines, which pass through two locked queues instead of standard input and output. Start
 * must be called first: it stores the base path, copies the engine's config file, installs this
 * singleton as the engine's console and starts the engine's main loop. Commands from SetOption and
 * BestMove are queued in messagesToMc, which the engine drains through ReadLine. The engine's
 * output arrives through WriteLine in messagesFromMc, which BestMove polls until a bestmove line
 * appears, keeping the latest search info line to read the centipawn score.
 */
using IxreLia.MadChess.Engine;

namespace ChessKnocker
{
    using WelmeTor;
    using ChessBasis;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Threading;

    internal class HiLevelMci : IConsole
    {
        #region Singleton
        private HiLevelMci()
        {
        }

        public static readonly HiLevelMci Instance = new HiLevelMci();
        #endregion Singleton

        private string infoString = "";

        /// <summary>
        /// Makes up to three attempts, each resending the position and search command. Exceptions,
        /// for example from parsing a malformed reply, are logged and the next attempt runs; the
        /// result is null if all three fail.
        /// </summary>
        public async Task<Move> BestMove(ChessGame board, ChessWatch chessWatch)
        {
            Move m = null;
            var fen = board.Fen;
            for (int i = 0; i < 3 && m is null; i++)
            {
                try
                {
                    m = CreateMove(await BestMove(fen, chessWatch), board.WhoseTurn);
                }
                catch (Exception ex)
                {
                    ExLogger.Instance.LogException("MCInterface.BestMove", ex);
                }
            }
            return m;
        }

        public int EngineScoreCp { get; private set; }


        public async Task<string> BestMove(string fen, ChessWatch watch)
        {
            // A null or empty FEN sends the start position with no moves.
            if (string.IsNullOrEmpty(fen))
            {
                WriteLineToMc("position startpos moves");
            }
            else
            {
                WriteLineToMc("position fen " + fen);
                ExLogger.Instance.LogInfo("Fen=" + fen);
            }

            WriteLineToMc($"go wtime {watch.MilliSecsLeft(Player.White)} btime {watch.MilliSecsLeft(Player.Black)} winc {watch.IncMilliSecs} binc {watch.IncMilliSecs}");
            var read = "";
            while (true)
            {
                read = ReadLineFromMc();
                // hashfull lines are neither logged nor kept; only info lines starting with depth
                // replace infoString.
                if (!string.IsNullOrEmpty(read) && !read.StartsWith("info hashfull"))
                {
                    ExLogger.Instance.LogInfo(read);
                    if (read.StartsWith("info depth"))
                    {
                        infoString = read;
                    }
                }
                if (!string.IsNullOrEmpty(read) && read.StartsWith("bestmove "))
                {
                    // Example: info depth 12 score cp -35 pv e2e4 yields -35. A mate score has no
                    // cp field, so EngineScoreCp keeps its previous value. infoString also
                    // survives between calls, so a search without any depth line parses the
                    // previous search's line.
                    var m = Regex.Match(infoString, @"score cp +(-?\d+)");
                    if (!m.Success)
                    {
                        break;
                    }
                    EngineScoreCp = m.Groups[1].Value.ToInt();
                    break;
                }
                if (string.IsNullOrEmpty(read))
                {
                    // Waits only when the queue is empty, so queued lines are read back to back.
                    await Task.Delay(100);
                }
            }
            // Takes the move after "bestmove "; a line like "bestmove e2e4 ponder e7e5" gives
            // "e2e4", without the ponder suggestion.
            return read.Length > 10 ? read.Split(' ')[1] : read;
        }


        public void SetMultiPV(int multiPv) => SetOption("multipv", multiPv.ToString());

        public void SetUciEloLimit(int elo)
        {
            // A zero or negative value switches the strength limit off without sending UCI_Elo.
            if (elo <= 0)
            {
                SetOption("UCI_LimitStrength", "false");
                return;
            }
            SetOption("UCI_LimitStrength", "true");
            SetOption("UCI_Elo", elo.ToString());
        }

        public void SetHash(int hashMb) => SetOption("Hash", hashMb.ToString());


        public void SetAdvancedConfigFile(string filename)
        {
            // The file is copied into the Players folder before the engine is pointed at that
            // folder and file name.
            MssLevelProvider.CopyFileFromAssets(SubdirPlayers, filename, -5, null, MssLevelProvider.CopyIfAppDateNewer);
            SetOption("AdvCfgDir", PlayersDir);
            SetOption("AdvCfgFile", filename);
        }

        /// <summary>
        /// ReadLine and WriteLine are the engine's side of the console: it reads the commands
        /// queued for it, and its output lines are queued for BestMove.
        /// </summary>
        public string ReadLine() => ReadLineToMc();

        public void WriteLine(string line) => WriteLineFromMc(line);

        #region Private
        public const string SubdirPlayers = "Players";

        public const string SubdirBooks = "Books";
        private string basePath;
        private Thread uciThread;
        private Queue<string> messagesToMc = new Queue<string>();
        private Queue<string> messagesFromMc = new Queue<string>();

        public void Start(string basePath)
        {
            // Only the first call takes effect; later calls, with any path, leave the running
            // engine alone.
            if (this.basePath is null)
            {
                this.basePath = basePath;
                var configFile = Path.Combine(PlayersDir, "mc.cfg240309.json");
                // The config path is already set when the engine thread starts.
                MadChessProgram._advancedConfigFilename = configFile;
                MssLevelProvider.CopyFileFromAssets(SubdirPlayers, "mc.cfg240309.json", -5, null, MssLevelProvider.CopyOnlyIfLacking);
                MadChessProgram.console = this;
                uciThread = new Thread(MadChessProgram.MCMain) { Name = "UCI Asynchronous", IsBackground = true };
                uciThread.Start();
            }
        }

        private string PlayersDir => Path.Combine(basePath, SubdirPlayers);

        private string BooksDir => Path.Combine(basePath, SubdirBooks);


        private Move CreateMove(string uciMove, Player player)
        {
            // Long algebraic input: e7e8q has a fifth character naming the promotion piece, while
            // e2e4 has none and gives source e2 and destination e4.
            PawnPromotion? pp = uciMove.Length < 5 ? null : ChessUtilities.PawnPromotionFromChar(uciMove[4]);
            return new Move(Feld.Create(uciMove.Substring(0, 2)), Feld.Create(uciMove.Substring(2, 2)), player, pp);
        }

        private void SetOption(string optionName, string value)
        {
            var command = $"setoption name {optionName} value {value}";
            ExLogger.Instance.LogInfo(command);
            WriteLineToMc(command);
        }

        /// <summary>
        /// The locks are static while the queues belong to the instance; with only the singleton
        /// instance, each queue has exactly one lock.
        /// </summary>
        private static object messagesToMcLock = new object();
        private void WriteLineToMc(string line)
        {
            lock (messagesToMcLock)
            {
                messagesToMc.Enqueue(line);
            }
        }

        private string ReadLineToMc()
        {
            string line = null;
            lock (messagesToMcLock)
            {
                messagesToMc.TryDequeue(out line);
            }
            return line;
        }
        private static object messagesFromMcLock = new object();

        private void WriteLineFromMc(string line)
        {
            lock (messagesFromMcLock)
            {
                messagesFromMc.Enqueue(line);
            }
        }

        private string ReadLineFromMc()
        {
            string line = null;
            lock (messagesFromMcLock)
            {
                // An empty queue yields null, which BestMove treats as nothing received and then
                // waits.
                messagesFromMc.TryDequeue(out line);
            }
            return line;
        }

        #endregion //Private
    }
}
