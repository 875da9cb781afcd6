/*
 * Defines the records stored in the SQLite game database. DbGameData holds one game's players,
 * ratings, result state, time control and blind mode, and derives result codes from that state.
 * DbGameMoves holds the move text in its own table. DbGame is an in-memory pair of the two, which
 * MyDb.SaveGameAsync splits into one row per table linked by the same Id.
 */
using System;
using System.Linq;

namespace ChessKnocker
{
    public class DbGameData
    {
        /// <summary>
        /// Result codes for the human player, returned by ResultForHuman: victory, loss, draw, or
        /// not determined.
        /// </summary>
        public const char RfhVictory = '+';
        public const char RfhLoss = 'o';
        public const char RfhRemis = '=';
        public const char RfhUnknown = '*';

        /// <summary>
        /// Player name that ResultForHuman treats as the human. It only matches when White or Black
        /// is exactly this string.
        /// </summary>
        public const string Human = "human";

        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }

        [SQLite.Indexed]
        public string White { get; set; }
        public int WhiteElo { get; set; }

        [SQLite.Indexed]
        public string Black { get; set; }
        public int BlackElo { get; set; }

        public ChessBasis.GameState State { get; set; }

        public DateTime DateTime { get; set; }

        [SQLite.Indexed]
        public ChessBasis.BlindTyp BlindTyp { get; set; }
        [SQLite.Indexed]
        public ChessBasis.Zeitkontrolle.ZkTyp ZkTyp { get; set; }

        public int PlayerBaseSecs { get; set; }
        public int PlayerIncMilliSecs { get; set; }
        public int EngineBaseSecs { get; set; }
        public int EngineIncMilliSecs { get; set; }

        public DbGameData() { }

        public DbGameData(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Both the player and engine time fields are copied from the engine values of the time
        /// control. The ratings are taken as they were before each side's last game in this
        /// time-control type.
        /// </summary>
        public DbGameData(ChessBasis.ChessGame game, ChessBasis.Zeitkontrolle zk,
            IPersonality white, IPersonality black, ChessBasis.BlindTyp blindTyp)
        {
            White = white.Name;
            Black = black.Name;
            State = game.GameState;
            DateTime = System.DateTime.Now;
            ZkTyp = zk.Typ;
            PlayerBaseSecs = EngineBaseSecs = zk.EngineBaseSecs;
            PlayerIncMilliSecs = EngineIncMilliSecs = zk.EngineIncMilliSecs;
            WhiteElo = white.EloBeforeLastGame(zk.Typ);
            BlackElo = black.EloBeforeLastGame(zk.Typ);
            BlindTyp = blindTyp;
        }

        /// <summary>
        /// Wins are checked before losses and draws. For example, White == "human" with a state in
        /// WhiteWinStates gives '+'. If neither side is named "human", a decisive game falls
        /// through to '*', and only a draw gives '='.
        /// </summary>
        public char ResultForHuman
        {
            get
            {
                char res = RfhUnknown;
                if ((White == Human && ChessBasis.ChessGame.WhiteWinStates.Contains(State)) ||
                    (Black == Human && ChessBasis.ChessGame.BlackWinStates.Contains(State)))
                    res = RfhVictory;
                else if ((Black == Human && ChessBasis.ChessGame.WhiteWinStates.Contains(State))
                    || (White == Human && ChessBasis.ChessGame.BlackWinStates.Contains(State)))
                    res = RfhLoss;
                else if (ChessBasis.ChessGame.RemisStates.Contains(State))
                    res = RfhRemis;
                return res;
            }
        }

        /// <summary>
        /// Maps the state to the standard PGN result tags. Any state outside the three sets, such
        /// as a game still running, gives "*".
        /// </summary>
        public string ResultForPgn
        {
            get
            {
                string res;
                if(ChessBasis.ChessGame.WhiteWinStates.Contains(State))
                    res = "1-0";
                else if (ChessBasis.ChessGame.BlackWinStates.Contains(State))
                    res = "0-1";
                else if(ChessBasis.ChessGame.RemisStates.Contains(State))
                    res = "1/2-1/2"; 
                else
                    res = "*";
                return res;
            }
        }

        public override string ToString()
        {
            // The Id is padded to at least three digits, so 7 prints as "007".
            return $"{Id:000} {White} vs {Black} {State} {ZkTyp}";
        }
    }

    /// <summary>
    /// Its own table row for a game's moves. SaveGameAsync and DeleteGameAsync construct it with
    /// the Id of the matching DbGameData.
    /// </summary>
    public class DbGameMoves
    {
        public DbGameMoves() { }
        public DbGameMoves(int id, string moves)
        {
            Id = id;
            Moves = moves;
        }

        [SQLite.PrimaryKey, SQLite.AutoIncrement, SQLite.Indexed]
        public int Id { get; set; }

        public string Moves { get; set; }
    }

    /// <summary>
    /// Not a table, just the pair that MyDb.SaveGameAsync takes in and stores as two rows.
    /// </summary>
    internal class DbGame
    {
        public DbGameData Data;
        public string Moves;

        public override string ToString()
        {
            return Data.ToString();
        }
    }
}
