/*
 * Parses one raw puzzle line into question, answer, FEN and level, and builds the comma-separated
 * puzzle string returned by SPuzzle. The text after the first comma is split at '^' into key/value
 * lines that Diss loads, and values are then looked up by key. A puzzle without a FEN, or whose id
 * is listed in invalidIds, is marked invalid. In that case spuzzle keeps only the leading part,
 * and Frage, Antwort and Extra2 stay null.
 */
using System;
using System.Linq;
using WelmeTor;
using ChessBasis;
using static WelmeTor.Ext;
using static WelmeTor.Helper;
using Li = WelmeTor.Li<string>;

namespace PuzzlePecker {
    public class WelrelorPuzzleBase : PuzzleBase {
        /// <summary>
        /// Ids built here from the word list and "j-" are marked invalid in the constructor.
        /// </summary>
        private static readonly Li invalidIds = OuterProduct("j-", @"jhVnf wTIqC ovAn0 UFd34 JIhnk 
        Enzim M2piD gdA4H t1qs8 ohdHt re0R3 uqaf u6QAv BiKQQ KhgWN cKvSn AkL8U twHaC
        0a9jA  -- Auswahl 
        s8UYr -- Schwer. Lösung nicht in Antwort. 
        jII8F 8wRNm  hk23l 87RYf  -- Text schwierig zu interpretiern 
        Lutc1 -- Doppellösung mit 'oder' 
        ".SplitToWords());

        private int rating;
        private string spuzzle;

        public WelrelorPuzzleBase(string line, int dummy) : base(line, dummy) {
            // Split with a count of 2 keeps any later commas inside sa[1]. A line with no comma
            // throws when sa[1] is read.
            var sa = SRawPuzzle.Split(',', 2);
            spuzzle = sa[0] + ",";
            var keyValueLines = sa[1].Split('^').Select(s => s.Trim('%', ' ')).ToLi();
            Diss diss = new Diss();
            diss.FromLines(keyValueLines, "", " %".ToCharArray());

            Fen = diss["Fen"];
            IsInvalid = Fen == null || LichessId.IsContainedIn(invalidIds);
            if (!IsInvalid) {
                spuzzle += Fen + ",";
                spuzzle += ",";
                WelrelorRating = diss["Level"].ToInt();
                // Each level is worth 300 points on top of the material count. For example, level
                // 2 with material 39 gives 639.
                rating = WelrelorRating * 300 + ChessUtilities.MaterialCount(Fen);
                spuzzle += $"{rating},,,,";
                string sachgebiet = diss["Sachgebiet"];
                if (!string.IsNullOrEmpty(sachgebiet)) {
                    // A comma-separated subject list becomes one space-separated field.
                    spuzzle += string.Join(" ", sachgebiet.SplitToWords(','));
                }
                spuzzle += ",";

                // Missing question or answer keys become "", but Extra2 stays null when its key is
                // absent.
                Frage = diss["FRAGE"]?.Trim('%', ' ') ?? "";
                Antwort = diss["ANTWORT"]?.Trim('%', ' ') ?? "";
                Extra2 = diss["Extra_2"];
            }
        }

        public string Frage { get; private set; }
        public string Antwort { get; private set; }
        public int WelrelorRating { get; private set; }
        public string Extra2 { get; private set; }

        public string Fen { get; private set; }

        /// <summary>
        /// Returns the combined rating rather than the level alone, and "0" for invalid puzzles.
        /// </summary>
        public override string Rating { get => rating.ToString(); }

        public override string ToString() => LichessId + " Q:" + Frage + " A:" + Antwort;

        protected override string SPuzzle { get => spuzzle; }
    }
}
