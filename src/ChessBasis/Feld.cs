/*
 * Represents a board square as a pair of zero-based file (Linie) and rank (Reihe) values, parsed
 * from two-character text such as "E4". Create checks the length, then ToLinie and ToReihe turn
 * each character into an enum value by subtracting 'A' or '1'. Equality and hashing use both
 * coordinates, so equal squares match as dictionary keys.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ChessBasis;
public struct Feld : IEquatable<Feld>
{
   public Feld(Linie linie, Reihe reihe)
   {
      Linie = linie;
      Reihe = reihe;
   }

   /// <summary>
   /// The colour alternates with the coordinate sum: A1 is 0+0=0, which is even, so Black; B1 is
   /// 1+0=1, so White.
   /// </summary>
   internal AlveBex.SquareColor Farbe => ((int)Linie + (int)Reihe) % 2 == 0 ? AlveBex.SquareColor.Black : AlveBex.SquareColor.White;

   static public Feld Create(string feld) // "E4" etc
   {
      if (string.IsNullOrEmpty(feld)) throw new ArgumentNullException(nameof(feld));
      if (feld.Length != 2) throw new ArgumentException("Argument length must be 2", nameof(feld));

      return new Feld(ToLinie(feld[0]), ToReihe(feld[1]));
   }

   static public Linie ToLinie(char linie)
   {
      // Uppercasing lets "e4" parse like "E4": 'e' becomes 'E', and 'E'-'A' gives 4.
      linie = char.ToUpper(linie, CultureInfo.InvariantCulture);
      if (linie < 'A' || linie > 'H') throw new ArgumentOutOfRangeException(nameof(linie));
      return (Linie)(linie - 'A');
   }

   static public Reihe ToReihe(char reihe)
   {
      if (reihe < '1' || reihe > '8') throw new ArgumentOutOfRangeException(nameof(reihe));
      return (Reihe)(reihe - '1');
   }

   public Linie Linie { get; }
   public Reihe Reihe { get; }

   /// <summary>
   /// Mirrors both coordinates through the board centre, e.g. E4 (4,3) becomes (3,4), which is D5.
   /// </summary>
   public Feld GetInversion() => new Feld((Linie)(7 - (int)Linie), (Reihe)(7 - (int)Reihe));

   public override bool Equals([NotNullWhen(true)] object? obj)
   {
      if (obj is Feld other && other.Linie == Linie && other.Reihe == Reihe)
         return true;
      return false;
   }

   public override int GetHashCode() => HashCode.Combine(Linie, Reihe);

   /// <summary>
   /// Prints the Linie enum name followed by the rank converted back to one-based, e.g. Reihe 3
   /// prints as 4.
   /// </summary>
   public override string ToString() => $"{Linie}{(int)Reihe + 1}";

   public bool Equals(Feld other) => other.Linie == Linie && other.Reihe == Reihe;

   public static bool operator ==(Feld a, Feld b) => a.Equals(b);
   public static bool operator !=(Feld a, Feld b) => !(a == b);
}
