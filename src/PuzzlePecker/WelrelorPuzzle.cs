/*
 * Extracts a puzzle's solution moves from German move notation in its question or answer text,
 * replaying each move on a board set up from the FEN. The constructor chooses the text, and
 * ParseForMoves repeatedly hands the remaining text to ParseNextZug. ParseNextZug tries a fixed
 * series of patterns: each match either reads one move or skips a non-move phrase, and returns the
 * unread tail. AddAndMakeMove appends the chosen move to Moves and plays it, so the next move is
 * resolved in the new position.
 */
using WelmeTor;
using ChessBasis;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using static ChessBasis.ChessUtilities;
using Li = WelmeTor.Li<ChessBasis.Move>;

namespace PuzzlePecker {
    public class WelrelorPuzzle : LichessPuzzle {
        /// <summary>
        /// Group 1 is the optional piece letter, group 2 the target square and group 3 the rest. Up
        /// to three of ?!+# are dropped. For example, "Dxh7+ Kf8" gives "D", "h7" and " Kf8".
        /// </summary>
        private static readonly string kurzerZug = "([KDTLS]?)(?:x?)([a-h][1-8])(?:[\\?!+#]{0,3})(.*)";
        /// <summary>
        /// Allows an optional move number (1–4) with dots, then piece, source, - or x and target.
        /// The groups are 1 piece, 2 source, 3 target and 4 rest. The doubled braces become {0,3}
        /// after interpolation.
        /// </summary>
        private static readonly string langerZug = $"(?:[1234]\\.+ *)?([KDTLS]?)([a-h][1-8])(?: ?[-x] ?)([a-h][1-8])(?:[\\?!+#]{{0,3}})(.*)";
        private static readonly Regex reKurzerZug = new Regex("^" + kurzerZug + "$");
        private static readonly Regex reLangerZug = new Regex("^" + langerZug + "$");
        /// <summary>
        /// The lead-in text must end in a character that is not a piece letter, so a leading piece
        /// letter stays in group 1 and is not absorbed into the prefix.
        /// </summary>
        private static readonly Regex reLangerZugMitVorrede = new Regex("^[ %\\)\\.a-zA-ZäöüÄÖÜß]+[^KDTLS][ \\.]?" + langerZug + "$");
        private static readonly Regex reKurzerZug2 = new Regex("^[123456]?[ \\.]*" + kurzerZug + "$");
        private static readonly Regex reKurzerZugMitVorrede = new Regex("^[ %\\)\\.\\w]+[ \\.]" + kurzerZug + "$");
        /// <summary>
        /// Reads a short move that follows a '%' and then any run of '1', dots or spaces.
        /// </summary>
        private static readonly Regex reKurzerZugNachZeilentrenner = new Regex("^.+%(?:[1\\. ]+)" + kurzerZug + "$");
        /// <summary>
        /// These three patterns capture a phrase about covering a square in group 1 and return only
        /// group 2. Because they are tried before the short-move patterns, "e4 ist gedeckt" is not
        /// read as the move e4.
        /// </summary>
        private static readonly Regex reKeinZug = new Regex(@"^([a-zA-Z ]*deckt (?:den|die|) ?[DTLSB]?[a-h][1-8])(.*)$", RegexOptions.IgnoreCase);
        private static readonly Regex reKeinZug2 = new Regex(@"^([a-h][1-8] ist [ a-zA-Z]*gedeckt)(.*)$", RegexOptions.IgnoreCase);
        private static readonly Regex reKeinZug3 = new Regex(@"^um ([a-h][1-8]) zu decken(.*)$", RegexOptions.IgnoreCase);
        private static readonly Regex reKbeliebig = new Regex(@"^(Kbel\.?)(.*)$");
        /// <summary>
        /// This pattern is not anchored at the end. Group 1 is the source file (optionally with
        /// rank), group 3 an optional promotion letter that is ignored, and group 4 the rest.
        /// </summary>
        private static readonly Regex reBauernSchlagzug = new Regex(@"^([a-h][1-8]?) ?x ?([a-h][1-8])([DTLS])?(.*)");

        private const string feld = "[a-h][1-8]";
        private const string info = @"(?:[\?!+#]{0,3})";

        private Question question;
        public override Question Question => question;

        private readonly WelrelorPuzzleBase Puba;

        /// <summary>
        /// Fen and Moves are set before any parsing because ParseForMoves builds its board from Fen
        /// and appends to Moves.
        /// </summary>
        public WelrelorPuzzle(WelrelorPuzzleBase puba) : base(puba) {
            PuzzleType = PuzzleType.WelrelorPuzzle;
            Fen = puba.Fen;
            Motifs = puba.Tags.ToLiro();
            Moves = new Li();
            Puba = puba;
            question = new Question(puba);
            // With choices, the correct question is parsed first. The answer is tried only if that
            // yields no move, so moves from both texts are never mixed.
            if (question.Choices != null) {
                ParseForMoves(question.CorrectQuestion);
                if (Moves.IsEmpty)
                    ParseForMoves(question.Answer);
            }
            else
                ParseForMoves(Antwort);
        }

        public override string ToString() => Puba.ToString();
        private string Frage => Puba.Frage;
        private string Antwort => Puba.Antwort;

        /// <summary>
        /// Each call starts a new board from the FEN. The loop stops when ParseNextZug returns null
        /// or an empty string, so unrecognised trailing text is silently dropped.
        /// </summary>
        private void ParseForMoves(string whatToParse) {
            var board = ChessGame.ChessGameFromFen(Fen);
            string rest = whatToParse;
            do {
                rest = rest.Trim(' ', '%');
                rest = ParseNextZug(board, rest);
            } while (!string.IsNullOrEmpty(rest));
        }

        /// <summary>
        /// Pattern order matters. Long moves come first because the short pattern would read
        /// "Sf3-e5" as a move to f3 with "-e5" left over.
        /// </summary>
        private string ParseNextZug(ChessGame board, string a) {
            var match = reLangerZug.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[3].Value, match.Groups[1].Value);
                // Only when several candidates reach the target is the source square used to
                // narrow them. This filter may leave none.
                if (possmoves.Count > 1) {
                    var quellfeld = Feld.Create(match.Groups[2].Value);
                    possmoves = possmoves.Where(m => m.Source == quellfeld).ToLi();
                }
                AddAndMakeMove(board, possmoves);
                return match.Groups[4].Value;
            }
            match = reKeinZug.Match(a);
            if (match.Success) {
                return match.Groups[2].Value;
            }
            match = reKeinZug2.Match(a);
            if (match.Success) {
                return match.Groups[2].Value;
            }
            match = reKeinZug3.Match(a);
            if (match.Success) {
                return match.Groups[2].Value;
            }
            match = reKurzerZug.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[2].Value, match.Groups[1].Value);
                AddAndMakeMove(board, possmoves);
                return match.Groups[3].Value;
            }
            match = reKurzerZug2.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[2].Value, match.Groups[1].Value);
                AddAndMakeMove(board, possmoves);
                return match.Groups[3].Value;
            }
            match = reLangerZugMitVorrede.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[3].Value, match.Groups[1].Value);
                if (possmoves.Count > 1) {
                    var quellfeld = Feld.Create(match.Groups[2].Value);
                    possmoves = possmoves.Where(m => m.Source == quellfeld).ToLi();
                }
                AddAndMakeMove(board, possmoves);
                return match.Groups[4].Value;
            }
            match = reKurzerZugMitVorrede.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[2].Value, match.Groups[1].Value);
                AddAndMakeMove(board, possmoves);
                return match.Groups[3].Value;
            }
            match = reBauernSchlagzug.Match(a);
            if (match.Success) {
                string from = match.Groups[1].Value;
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[2].Value, "");
                if (possmoves.Count > 1) {
                    // Candidates are kept whose file prints as the uppercased source letter, so
                    // "exd5" keeps moves from the E file. Unless exactly one remains, the error is
                    // logged and the unfiltered list is kept.
                    var mmoves = possmoves.Where(mm => mm.Source.Linie.ToString() == from[0].ToString().ToUpperInvariant()).ToLi();
                    if (mmoves.Count == 1)
                        possmoves = mmoves;
                    else
                        ExLogger.Instance.LogError("Cannot parse " + a + " in " + Puba.LichessId);
                }
                AddAndMakeMove(board, possmoves);
                return match.Groups[4].Value;
            }
            match = reKurzerZugNachZeilentrenner.Match(a);
            if (match.Success) {
                var possmoves = GetValidMovesOfTargetSquare(board, match.Groups[2].Value, match.Groups[1].Value);
                AddAndMakeMove(board, possmoves);
                return match.Groups[3].Value;
            }

            // Null ends the loop in ParseForMoves.
            return null;
        }

        /// <summary>
        /// If there are several candidates, the first is taken. If there are none, the error is
        /// logged and neither Moves nor the board changes, so later moves are resolved against the
        /// unchanged position.
        /// </summary>
        private void AddAndMakeMove(ChessGame board, Li moves) {
            if (moves.Count == 1) {
                Moves.Add(moves[0]);
                board.MakeMove(moves[0], true);
                return;
            }
            if (moves.Count > 1) {
                Moves.Add(moves[0]);
                board.MakeMove(moves[0], true);
                return;
            }

            ExLogger.Instance.LogError("Invalid move in answer of " + Puba.LichessId);
        }
    }
}
