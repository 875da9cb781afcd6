namespace ChessBasis;
public class Move
{
   public Move(Feld source, Feld destination, Player player, PawnPromotion? promoteTo = null)
   {
      Source = source;
      Destination = destination;
      Player = player;
      PromoteTo = promoteTo;
   }

   public Feld Source { get; }
   public Feld Destination { get; }
   public Player Player { get; }
   /// <summary>
   /// The piece a pawn becomes on the last rank; null gives a queen.
   /// </summary>
   public PawnPromotion? PromoteTo { get; }

   public int GetAbsDeltaX() => Math.Abs((int)Destination.Linie - (int)Source.Linie);
   public int GetAbsDeltaY() => Math.Abs((int)Destination.Reihe - (int)Source.Reihe);

   /// <summary>
   /// UCI form, e.g. "e2e4" or "e7e8q".
   /// </summary>
   public override string ToString()
      => ($"{Source}{Destination}" + (PromoteTo == null ? "" : PawnPromotionHelper.GetChar(PromoteTo.Value))).ToLowerInvariant();
}
