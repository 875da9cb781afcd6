using WelmeTor;

namespace ChessBasis;
/// <summary>
/// One stored puzzle line: the puzzle's counters, then "P=" and the raw puzzle, e.g.
/// "TR=0;C=0;TT=0;P=&lt;raw&gt;". A raw lichess puzzle is the CSV line
/// "PuzzleId,FEN,Moves,Rating,RatingDeviation,Popularity,NbPlays,Themes,GameUrl,OpeningTags".
/// </summary>
[Serializable]
public class PuzzleBase
{
   public PuzzleBase(string line, int dummy)
   {
      var parts = line.Split("P=", 2);
      var counters = new Diss();
      counters.FromLines(parts[0].Split(';'), "");
      Tries = counters.Int("TR");
      Correct = counters.Int("C");
      TotalTime = counters.Int("TT");
      SRawPuzzle = parts.Length > 1 ? parts[1] : parts[0];
   }

   /// <summary>
   /// TR, C and TT of the stored line: how often the puzzle was tried, solved, and its time.
   /// </summary>
   public int Tries { get; set; }
   public int Correct { get; set; }
   public int TotalTime { get; set; }

   public string SRawPuzzle { get; }
   public string LichessId => SRawPuzzle.Split(',')[0];
   public bool IsInvalid { get; protected set; }
   protected virtual string SPuzzle => SRawPuzzle;
   public virtual string Rating => Field(3);
   public IEnumerable<string> Tags => Field(7).SplitToWords();

   public string Field(int i) => SPuzzle.Split(',').ElementAtOrDefault(i) ?? "";

   public string ToLine() => $"TR={Tries};C={Correct};TT={TotalTime};P={SRawPuzzle}";

   public override string ToString() => SRawPuzzle;
}
