/*
 * Validates king moves. A move of at most one square in any direction always passes. Castling
 * passes only when the king stands on its home e-square, the side is not in check, the castling
 * right is still held, nothing stands between king and rook, and the matching rook is in its
 * corner.
 */
namespace ChessBasis {
public class King : Piece {
  internal King(Player player) : base(player) { }
  internal override bool IsValidGameMove(Move move, ChessGame board) {
    int deltaX = move.GetAbsDeltaX();
    int deltaY = move.GetAbsDeltaY();
    if (deltaX <= 1 && deltaY <= 1)
      return true;
    // Anything other than a two-file sideways move from e1 (White) or e8 (Black) fails here, as
    // does any such move while either side is in check.
    if (deltaX != 2 || deltaY != 0 || move.Source.Linie != Linie.E || move.Player == Player.White && move.Source.Reihe != Reihe.First || move.Player == Player.Black && move.Source.Reihe != Reihe.Eighth || board.GameState == GameState.BlackInCheck || board.GameState == GameState.WhiteInCheck)
      return false;
    // Kingside castling goes to the g-file. The check test moves the king onto the f-square it
    // crosses; the g-square is not tested here.
    if (move.Player == Player.White)
      if (move.Destination.Linie == Linie.G && board.CanWhiteCastleKingSide && !board.IsTherePieceInBetween(move.Source, new Feld(Linie.H, Reihe.First)) && new Rook(Player.White).Equals(board[Linie.H, Reihe.First]))
        return !board.PlayerWillBeInCheck(new Move(move.Source, new Feld(Linie.F, Reihe.First), move.Player, null));
    if (move.Player == Player.Black)
      if (move.Destination.Linie == Linie.G && board.CanBlackCastleKingSide && !board.IsTherePieceInBetween(move.Source, new Feld(Linie.H, Reihe.Eighth)) && new Rook(Player.Black).Equals(board[Linie.H, Reihe.Eighth]))
        return !board.PlayerWillBeInCheck(new Move(move.Source, new Feld(Linie.F, Reihe.Eighth), move.Player, null));
    // Queenside castling goes to the c-file, and the crossed square tested for check is on the
    // d-file.
    if (move.Player == Player.White)
      if (move.Destination.Linie == Linie.C && board.CanWhiteCastleQueenSide && !board.IsTherePieceInBetween(move.Source, new Feld(Linie.A, Reihe.First)) && new Rook(Player.White).Equals(board[Linie.A, Reihe.First]))
        return !board.PlayerWillBeInCheck(new Move(move.Source, new Feld(Linie.D, Reihe.First), move.Player, null));
    if (move.Player == Player.Black)
      if (move.Destination.Linie == Linie.C && board.CanBlackCastleQueenSide && !board.IsTherePieceInBetween(move.Source, new Feld(Linie.A, Reihe.Eighth)) && new Rook(Player.Black).Equals(board[Linie.A, Reihe.Eighth]))
        return !board.PlayerWillBeInCheck(new Move(move.Source, new Feld(Linie.D, Reihe.Eighth), move.Player, null));
    // Reached when a two-file king move goes to a file other than g or c, or when a castling
    // condition fails.
    return false;
  }
  protected override int PolyglotPieceOffset { get { return 10; } }
}
}
