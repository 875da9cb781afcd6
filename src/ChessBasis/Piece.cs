/*
 * Models a chess piece through its owner, a per-type move check and a Polyglot piece number. Each
 * subclass supplies IsValidGameMove, which checks move geometry and asks ChessGame whether any
 * square in between is occupied. It also supplies an offset that identifies the piece kind: the
 * IsPawn, IsRook and IsKing flags read it, and adding one for White gives the Polyglot number. Two
 * pieces are equal when their runtime types and owners match.
 */
using System.Diagnostics.CodeAnalysis;

namespace ChessBasis;
public abstract class Piece
{
   protected Piece(Player player)
   {
      Owner = player;
   }

   public override bool Equals([NotNullWhen(true)] object? obj)
   {
      if (obj is not Piece other)
         return false;

      return other.GetType() == GetType() && Owner == other.Owner;
   }

   public override int GetHashCode() => HashCode.Combine(GetType(), Owner);

   internal abstract bool IsValidGameMove(Move move, ChessGame board);

   public Player Owner { get; }
   /// <summary>
   /// The offset identifies the kind, and White adds one, e.g. a White Knight is 2+1=3 and a Black
   /// Knight is 2.
   /// </summary>
   public int PolyglotPieceNumber => PolyglotPieceOffset + (Owner == Player.White ? 1 : 0);
   protected abstract int PolyglotPieceOffset { get; }
   public bool IsPawn => PolyglotPieceOffset == 0;
   public bool IsRook => PolyglotPieceOffset == 6;
   public bool IsKing => PolyglotPieceOffset == 10;
}

public class Knight : Piece
{
   internal Knight(Player player) : base(player)
   { }

   internal override bool IsValidGameMove(Move move, ChessGame board)
   {
      // Only the L-shape is checked, because a knight jumps and needs no in-between test.
      int deltaX = move.GetAbsDeltaX();
      int deltaY = move.GetAbsDeltaY();
      return deltaX == 1 && deltaY == 2 || deltaX == 2 && deltaY == 1;
   }

   protected override int PolyglotPieceOffset => 2;
}

public class Bishop : Piece
{
   internal Bishop(Player player) : base(player)
   { }

   internal override bool IsValidGameMove(Move move, ChessGame board)
      => move.GetAbsDeltaX() == move.GetAbsDeltaY() && !board.IsTherePieceInBetween(move.Source, move.Destination);

   protected override int PolyglotPieceOffset => 4;
}

public class Rook : Piece
{
   internal Rook(Player player) : base(player)
   { }

   /// <summary>
   /// A zero delta on either axis means a straight line along a file or rank.
   /// </summary>
   internal override bool IsValidGameMove(Move move, ChessGame board)
      => (move.GetAbsDeltaX() == 0 || move.GetAbsDeltaY() == 0) && !board.IsTherePieceInBetween(move.Source, move.Destination);

   protected override int PolyglotPieceOffset => 6;
}

public class Queen : Piece
{
   internal Queen(Player player) : base(player)
   { }

   internal override bool IsValidGameMove(Move move, ChessGame board)
      => (new Rook(move.Player)).IsValidGameMove(move, board) || (new Bishop(move.Player)).IsValidGameMove(move, board);

   protected override int PolyglotPieceOffset => 8;
}

public class DummyPiece : Piece
{
   internal DummyPiece() : base(Player.White)
   {
   }

   public override int GetHashCode() => HashCode.Combine(GetType(), Owner);

   internal override bool IsValidGameMove(Move move, ChessGame board) => false;

   protected override int PolyglotPieceOffset => 0;

   /// <summary>
   /// A single shared instance is reused, and since Equals compares type and owner, any DummyPiece
   /// equals it.
   /// </summary>
   internal static DummyPiece Instance = new DummyPiece();
}
