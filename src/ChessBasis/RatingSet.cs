/*
 * Holds five ratings for one BlindTyp, read from and written to a semicolon-separated string. The
 * constructor fills the rating slots in the order Bullet, Blitz, Rapid, Classical, Untimed.
 * RatingSets keeps one set per BlindTyp, indexed by the enum value.
 */
using WelmeTor;

namespace ChessBasis;
public class RatingSet
{
   public readonly EloGlickoRating Bullet;
   public readonly EloGlickoRating Blitz;
   public readonly EloGlickoRating Rapid;
   public readonly EloGlickoRating Classical;
   public readonly EloGlickoRating Untimed;
   public readonly BlindTyp Type;

   private EloGlickoRating[] array;
   public RatingSet(string dbString, BlindTyp type)
   {
      Type = type;

      // The array starts with the fields' null values; the loop replaces every slot, e.g.
      // "1500;1600" fills Bullet and Blitz, and the other three get new("").
      array = [Bullet, Blitz, Rapid, Classical, Untimed];
      string[] parts = dbString.Split(';');
      for (int i = 0; i < 5; i++)
         if (parts.Length > i)
            array[i] = new(parts[i]);
         else
            array[i] = new("");
      (Bullet, Blitz, Rapid, Classical, Untimed) = (array[0], array[1], array[2], array[3], array[4]);
   }

   public EloGlickoRating this[Zeitkontrolle.ZkTyp zktyp]
   {
      // ZkTyp value 1 maps to index 0 (Bullet); value 0 would give index -1 and throw.
      get => array[(int)zktyp - 1];
   }

   public string ToDbString() => string.Join(';', array.Select(e => e.ToDbString()));

   public override string ToString() => string.Join("; ", array.Select(e => e.Rating.ToString("####")));
}

public class RatingSets
{
   Li<RatingSet> ratingSets;
   public RatingSets()
   {
      ratingSets = new();
      // Creates one empty set for each BlindTyp value from 0 to 4, so Get and Set index by the
      // enum value.
      for (int i = 0; i < 5; i++)
         ratingSets.Add(new("", (BlindTyp)i));
   }

   public RatingSet Get(BlindTyp type) => ratingSets[(int)type];
   public void Set(RatingSet set) => ratingSets[(int)set.Type] = set;
}
