using WelmeTor;

namespace ChessBasis;
public static class ChessUtilities
{
   public static Player Opponent(Player player) => player == Player.White ? Player.Black : Player.White;

   /// <summary>
   /// The FEN letter, upper case for White.
   /// </summary>
   public static char FenCharOfPiece(Piece piece)
   {
      char c = "PNBRQK"[piece.PolyglotPieceNumber / 2];
      return piece.Owner == Player.White ? c : char.ToLowerInvariant(c);
   }

   /// <summary>
   /// The UCI promotion letter, e.g. 'q'.
   /// </summary>
   public static PawnPromotion PawnPromotionFromChar(char c) => PawnPromotionHelper.Get(c);

   /// <summary>
   /// A move in UCI form ("e2e4", "e7e8q") for player.
   /// </summary>
   public static Move MoveFromUci(string uci, Player player)
      => new(Feld.Create(uci[..2]), Feld.Create(uci.Substring(2, 2)), player, uci.Length > 4 ? PawnPromotionFromChar(uci[4]) : null);

   /// <summary>
   /// Pawn 1, knight and bishop 3, rook 5, queen 9, for both sides together.
   /// </summary>
   public static int MaterialCount(string fen)
      => fen.Split(' ')[0].Sum(c => "PNBRQ".IndexOf(char.ToUpperInvariant(c)) switch { 0 => 1, 1 or 2 => 3, 3 => 5, 4 => 9, _ => 0 });

   /// <summary>
   /// The legal moves to targetSquare ("e4") of the side to move, by the piece that the German
   /// letter names: K, D, T, L, S, or "" for a pawn.
   /// </summary>
   public static Li<Move> GetValidMovesOfTargetSquare(ChessGame board, string targetSquare, string pieceLetter)
   {
      var target = Feld.Create(targetSquare);
      char fen = "PKQRBN"["_KDTLS".IndexOf(pieceLetter == "" ? "_" : pieceLetter)];
      return board.GetValidMoves().Where(m => m.Destination == target && char.ToUpperInvariant(FenCharOfPiece(board[m.Source])) == fen).ToLi();
   }
}
