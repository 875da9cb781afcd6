using System.Globalization;

namespace ChessBasis;
/// <summary>
/// One rating, stored as "rating,lastChange"; an empty string gives the starting rating.
/// </summary>
public class EloGlickoRating
{
   public const double StartRating = 1500;

   public EloGlickoRating(string dbString)
   {
      var p = dbString.Split(',');
      Rating = p[0] == "" ? StartRating : double.Parse(p[0], CultureInfo.InvariantCulture);
      LastChange = p.Length > 1 ? double.Parse(p[1], CultureInfo.InvariantCulture) : 0;
   }

   public double Rating { get; }
   public double LastChange { get; }

   public string ToDbString() => string.Create(CultureInfo.InvariantCulture, $"{Rating},{LastChange}");
}
