/*
 * Maps the letters N, B, R and Q to PawnPromotion values and back, ignoring case. The lookup is
 * filled once by the static constructor, which parses each value name with Enum.Parse.
 */
using WelmeTor;

namespace ChessBasis;
static public class PawnPromotionHelper
{
   static Dictionary<string, PawnPromotion> charToPPDict = new Dictionary<string, PawnPromotion>(StringComparer.InvariantCultureIgnoreCase);

   static PawnPromotionHelper()
   {
      Dictionary<string, string> charToPawnProDict = "N Knight B Bishop R Rook Q Queen".ToDictionary(null, ' ');
      foreach (var kvp in charToPawnProDict)
      {
         charToPPDict.Add(kvp.Key, (PawnPromotion)Enum.Parse(typeof(PawnPromotion), kvp.Value));
      }
   }

   /// <summary>
   /// Any other letter throws KeyNotFoundException from the dictionary indexer.
   /// </summary>
   static public PawnPromotion Get(char c) => charToPPDict[c.ToString()];
   /// <summary>
   /// Reverse lookup by linear scan; First throws InvalidOperationException if no letter maps to
   /// pp.
   /// </summary>
   static public string GetChar(PawnPromotion pp) => charToPPDict.First(kvp => kvp.Value == pp).Key;
}

/// <summary>
/// Pairs a promotion target with a display name, which ToString returns.
/// </summary>
public class PawnPromotionEx
{
   public PawnPromotionEx(PawnPromotion to, string name)
   {
      To = to;
      Name = name;
   }

   public PawnPromotion To { get; set; }
   public string Name { get; set; }

   public override string ToString() => Name;
}
