namespace ChessBasis;
public class Pawn : Piece
{
   internal Pawn(Player player) : base(player)
   { }

   /// <summary>
   /// One step forward to an empty square, two from the start rank over empty squares, or one
   /// step diagonally onto an opponent's piece or the en-passant square.
   /// </summary>
   internal override bool IsValidGameMove(Move move, ChessGame board)
   {
      int dir = Owner == Player.White ? 1 : -1;
      int dy = (int)move.Destination.Reihe - (int)move.Source.Reihe;
      var target = board[move.Destination];
      if (move.GetAbsDeltaX() == 0)
         return target == null && (dy == dir || dy == 2 * dir && move.Source.Reihe == (Owner == Player.White ? Reihe.Second : Reihe.Seventh)
            && board[move.Source.Linie, move.Source.Reihe + dir] == null);
      return move.GetAbsDeltaX() == 1 && dy == dir && (target != null && target.Owner != Owner || move.Destination == board.EnPassantFeld);
   }

   protected override int PolyglotPieceOffset => 0;
}
