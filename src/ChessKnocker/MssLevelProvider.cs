/*
 * Keeps a per-board table of level states keyed by LevelCoords, loads level objects on demand and
 * caches them, and saves the state table to and from a Diss as "~"-joined strings. Level files are
 * first copied from the app package into the app data directory, with optional shortening, and
 * then read by MssLevelReader. ReadLevelStatesFrom seeds the table; MarkAsDone, OpenLevels,
 * OpenAllLevels, SetState and ResetAll change it; State, LevelInfo and the counting methods read
 * it. Puzzle ids from every board are indexed into a multimap that is built on first use and then
 * kept.
 */
using WelmeTor;
using ChessBasis;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ChessKnocker;

/// <summary>
/// BrettNummern is read from AppStyle.Current once, in the constructor. Until ReadLevelStatesFrom
/// runs, the states table is empty and State answers every query with its defaults.
/// </summary>
public class MssLevelProvider
{
  /// <summary>
  /// Keys come from ReadLevelStatesFrom, ResetAll, MarkAsDone, SetState and the ini parser. State
  /// supplies a default for any coordinate that has no key here.
  /// </summary>
  private readonly Dictionary<LevelCoords, int> states;
  private readonly Dictionary<int, Dictionary<string, string>> names;   // Brett -> Feldname -> Androids-UI-Name
  /// <summary>
  /// B0 keys start out holding NullMssLevel placeholders from AddB0s. FindExerciseById replaces
  /// them with a clone that holds only the puzzles it found.
  /// </summary>
  private readonly Dictionary<LevelCoords, IMssLevel> levels;
  /// <summary>
  /// Filled once by the static constructor. The list starts with (0,0), then for k from 1 to 8 it
  /// holds the vector (k,k) followed by that vector turned by 180 degrees.
  /// </summary>
  private static Li<VAPointI> vectorsForOpeningLevels;
  /// <summary>
  /// Null until GetAllPuzzleIds builds it. AddRangeToAllPuzzleIds, when called without a map, also
  /// adds to this cache.
  /// </summary>
  private Multimap<string, LevelCoords> allPuzzlesIds;
  /// <summary>
  /// These are bit values, combined into the flags argument of the copy methods and tested with
  /// HasFlag. The ShortenTo values set how many lines after [Puzzles] are kept. The Copy values
  /// decide whether a file that already exists is replaced.
  /// </summary>
  public const int ShortenTo1 = 1;
  public const int ShortenTo2 = 2;
  public const int ShortenTo4 = 4;
  public const int ForceCopy = 8;
  public const int CopyOnlyIfLacking = 16;
  public const int CopyIfAppDateNewer = 32;

  public readonly Liro<int> BrettNummern;

  static MssLevelProvider()
  {
    CreateVectorsForOpeningLevels();
  }

  public MssLevelProvider(IMssGrafik grafik)
  {
    levels = new();
    states = new();
    this.BrettNummern = AppStyle.Current.BrettNummern;
    names = new();
    AddB0s(BrettNummern);
    this.grafik = grafik;
  }
  private readonly IMssGrafik grafik;

  /// <summary>
  /// Counts only entries present in states for this board whose value is in
  /// MssLevel.StatesLeftTodo. Coordinates with FileRank.Y of -1 are left out.
  /// </summary>
  internal int NumLeftTodoLevels(int brett)
  {
    return states.Count(kvp => kvp.Value.IsContainedIn(MssLevel.StatesLeftTodo) && kvp.Key.Brett == brett && !IsDebugLevel(kvp.Key));
  }

  /// <summary>
  /// This is an exact comparison with 64, not a bit test.
  /// </summary>
  internal int NumBrettLockedLevels(int brett)
  {
    return states.Count(kvp => kvp.Value == 64 && kvp.Key.Brett == brett);
  }

  /// <summary>
  /// Each query is turned into a list with ToLi before any removal, because removing from a
  /// Dictionary while enumerating it throws. AddB0s, called below, uses levels.Add, which would
  /// also throw if this board's B0 entry were still there.
  /// </summary>
  internal void ResetAll(int brettNum)
  {
    foreach (var kvp in levels.Where(kvp => kvp.Key.Brett == brettNum).ToLi())
    {
      levels.Remove(kvp.Key);
    }
    foreach (var kvp in states.Where(kvp => kvp.Key.Brett == brettNum).ToLi())
    {
      states.Remove(kvp.Key);
    }
    // Re-adds B0 for this board only, then re-seeds the squares of this board with state 1, so the
    // other boards keep their progress.
    AddB0s([brettNum]);
    foreach (var lc in GetPossibleLevelCoords(brettNum).Where(lc => !IsDebugLevel(lc)))
      states[lc] = LsFlags.Noch_nicht_geuebt;
  }

  /// <summary>
  /// Every open level on the cursor's board first goes back to Noch_nicht_geuebt, then levels are
  /// reopened until TargetNumOpenLevels are open. For each offset, GetLowestUnfinishedLevelInFile
  /// finds the lowest unfinished level in the file of cursor plus offset. That level is opened only
  /// if its state is Noch_nicht_geuebt and its rank is less than MaxOpenLevelDiff above refLevel.
  /// Example: cursor C3 and offset (1,1) give D4, so the lowest unfinished level in file D is the
  /// candidate.
  /// </summary>
  public void OpenLevels(LevelCoords cursor)
  {
    foreach (var kvp in states)
    {
      if (kvp.Value == MssLevel.STATE_OPEN_RED && kvp.Key.Brett == cursor.Brett) // close status not clicked level
      {
        states[kvp.Key] = LsFlags.Noch_nicht_geuebt;
      }
    }
    int numOpen = NumOpenLevels(cursor.Brett);
    LevelCoords refLevel = this.GetLowestUnfinishedLevelAtAll(cursor.Brett);
    var targetNumOpenLevels = TargetNumOpenLevels;
    // A null refLevel means the board has no unfinished level of rank Y 0 or above, so the loop
    // opens nothing.
    for (int k = 0; k < 5 && (refLevel != null) && (numOpen < targetNumOpenLevels); k++)
    {
      foreach (var v in vectorsForOpeningLevels)
      {
        if (numOpen >= targetNumOpenLevels)
          break;
        // The cursor is cloned so that Add moves only the copy.
        LevelCoords target = cursor.DeepTClone();
        target.Add(v);
        // Only the file (X) and board of target are used, so the vertical part of an offset makes
        // no difference. An offset that leads to a file with no matching keys gives null.
        var lowestUnfinishedInFile = this.GetLowestUnfinishedLevelInFile(target);
        if (lowestUnfinishedInFile != null &&
          states.TryGetValue(lowestUnfinishedInFile, out var state) &&
          state == LsFlags.Noch_nicht_geuebt &&
            (lowestUnfinishedInFile.FileRank.Y - refLevel.FileRank.Y < AppStyle.Current.MaxOpenLevelDiff))
        {
          states[lowestUnfinishedInFile] = MssLevel.STATE_OPEN_RED;
          numOpen++;
        }
      }
    }
    grafik.Assert(this.NumOpenLevels(cursor.Brett) <= TargetNumOpenLevels, "");
    SetDebugLevelStates(cursor.Brett, MssLevel.STATE_OPEN_RED);
  }

  private int NumOpenLevels(int brett)
  {
    return states.Count(kvp => kvp.Value == MssLevel.STATE_OPEN_RED && kvp.Key.Brett == brett);
  }

  /// <summary>
  /// Only C0, D0 and E0 of the board are affected, and each only if Level returns a level. Level
  /// may load that level from assets first.
  /// </summary>
  private void SetDebugLevelStates(int brettNum, int newState)
  {
    foreach (var squareStr in "C0 D0 E0".Split())
    {
      LevelCoords lc = new LevelCoords(brettNum, squareStr);
      var level = this.Level(lc);
      if (level != null)
      {
        level.SetLevelState(MssLevel.STATE_OPEN_RED);
      }
    }
  }
  private static bool IsDebugLevel(LevelCoords lc)
  {
    return lc.FileRank.Y == -1;
  }

  /// <summary>
  /// Used both as the opening limit in OpenLevels and in its closing assert.
  /// </summary>
  private int TargetNumOpenLevels => 3;

  private static void CreateVectorsForOpeningLevels()
  {
    Li<VAPointI> vectorsForOpeningLevels = [new VAPointI(0, 0)];
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(1, 1));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(2, 2));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(3, 3));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(4, 4));

    Add2Vectors(vectorsForOpeningLevels, new VAPointI(5, 5));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(6, 6));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(7, 7));
    Add2Vectors(vectorsForOpeningLevels, new VAPointI(8, 8));
    MssLevelProvider.vectorsForOpeningLevels = vectorsForOpeningLevels;
  }

  /// <summary>
  /// Turn is applied to a new VAPointI built from v, not to v itself, so the list receives v and
  /// then its 180-degree turn.
  /// </summary>
  private static void Add2Vectors(Li<VAPointI> vv, VAPointI v)
  {
    vv.Add(v);
    vv.Add(new VAPointI(v).Turn(180));
  }

  /// <summary>
  /// Every state key of the board is set to open. On loaded level objects, squares whose name ends
  /// in "0" are skipped.
  /// </summary>
  public void OpenAllLevels(int brettNum)
  {
    foreach (var coords in states.Keys)
    {
      if (coords.Brett == brettNum)
        states[coords] = MssLevel.STATE_OPEN_RED;
    }
    foreach (var kvp in levels)
    {
      if (kvp.Key.Brett == brettNum)
      {
        if (!kvp.Key.Square.ToString().EndsWith("0")) // except B0's !
        {
          kvp.Value.SetLevelState(MssLevel.STATE_OPEN_RED);
        }
      }
    }
  }

  /// <summary>
  /// Returns the keys on the same board and in the same file whose rank Y is lower than that of c.
  /// </summary>
  private Li<LevelCoords> AllLevelsBelow(LevelCoords c)
  {
    return states.Keys.Where(k => k.Brett == c.Brett &&
      k.FileRank.X == c.FileRank.X && k.FileRank.Y < c.FileRank.Y).ToLi();
  }
  /// <summary>
  /// Among keys on the same board and file that are unfinished and have Y of 0 or more, the one
  /// with the lowest Y is returned. The result is null when there is none.
  /// </summary>
  private LevelCoords GetLowestUnfinishedLevelInFile(LevelCoords c)
  {
    LevelCoords ret = null;
    var unfinishedInFile = states.Keys.Where(k => k.FileRank.X == c.FileRank.X &&
            k.Brett == c.Brett && !LevelProviderLevelInfo.SIsFinished(states[k]) &&
            !(k.FileRank.Y < 0)).ToLi();
    if (!unfinishedInFile.IsEmpty)
    {
      int minRank = unfinishedInFile.Min(k => k.FileRank.Y);
      ret = unfinishedInFile.FirstOrDefault(k => k.FileRank.Y == minRank);
    }
    return ret;
  }

  /// <summary>
  /// Looks at every file of the board. OrderBy is stable, so among keys of equal rank the
  /// dictionary's enumeration order decides which one is first.
  /// </summary>
  public LevelCoords GetLowestUnfinishedLevelAtAll(int brettNum)
  {
    Li<KeyValuePair<LevelCoords, int>> levelsOfBrett =
      states.Where(k => k.Key.Brett == brettNum &&
        !LevelProviderLevelInfo.SIsFinished(k.Value) &&
        !(k.Key.FileRank.Y < 0)).
                OrderBy(kvp => kvp.Key.FileRank.Y).ToLi();
    if (!levelsOfBrett.IsEmpty)
    {
      return levelsOfBrett.First().Key;
    }
    return null;
  }

  /// <summary>
  /// Input has the form "&lt;digit&gt;:" followed by ranges such as "B1-C2" or single squares such
  /// as "D4". Example: "1:b1-c2d4" is uppercased, sets board 1, marks B1, B2, C1 and C2, then
  /// treats D4 as the range D1-D4. Levels are then opened around D4, the last one marked. Without
  /// the prefix, group 2 is empty and nothing is marked. Parsing stops at the first text it can't
  /// match. Exceptions are swallowed, and marks already made stay.
  /// </summary>
  public void MarkAsDone(string text)
  {
    try
    {
      LevelCoords lastLevel = null;
      text = text.ToUpperInvariant();
      text = text.Trim();
      var m = System.Text.RegularExpressions.Regex.Match(text, @"^([0-9]):(.*)");
      int brett = m.Success ? Helper.ToInt(m.Groups[1].Value) : -100;
      text = m.Groups[2].Value;
      while (true)
      {
        m = System.Text.RegularExpressions.Regex.Match(text, @"^(([A-H][1-8])-([A-H][1-8])|([A-H][1-8]))(.*)");
        if (!m.Success)
          break;
        if (m.Groups[2].Value != "")
        {
          lastLevel = this.MarkAsDone(brett, m.Groups[2].Value, m.Groups[3].Value);
        }
        else
        {
          var x = m.Groups[4].Value;
          lastLevel = this.MarkAsDone(brett, "" + x[0] + "1", x);
        }

        text = m.Groups[5].Value;
      }
      if (lastLevel != null)
      {
        this.OpenLevels(lastLevel);
      }
    }
    catch (Exception)
    {
    }
  }
  /// <summary>
  /// Walks files, then ranks, both inclusive, and sets each square to Unlocked_by_WillKnow. It
  /// returns the last square set, the upper-right corner, or null if either bound of lowerLeft is
  /// past upperRight.
  /// </summary>
  private LevelCoords MarkAsDone(int brett, string lowerLeft, string upperRight)
  {
    LevelCoords ret = null;
    for (Linie l = (Linie)(lowerLeft[0] - 'A'); (int)l <= (upperRight[0] - 'A'); l++)
    {
      for (Reihe r = (Reihe)(lowerLeft[1] - '1'); (int)r <= (upperRight[1] - '1'); r++)
      {
        ret = new LevelCoords(brett, new Feld(l, r));
        states[ret] = LsFlags.Unlocked_by_WillKnow;
      }
    }
    return ret;
  }

  /// <summary>
  /// For each board, a case-sensitive search runs before a case-insensitive one. The search moves
  /// to the next board only if both find nothing.
  /// </summary>
  public IMssLevel FindExerciseByIdInAllBretter(string regex)
  {
    IMssLevel ret = null;
    foreach (int b in BrettNummern)
    {
      ret = FindExerciseById(b, regex, false);
      if (ret == null)
        ret = FindExerciseById(b, regex, true);
      if (ret != null)
        break;
    }
    return ret;
  }
  public bool IsExerciseExisting(string id)
  {
    return GetAllPuzzleIds().TryGetValues(id, out var _);
  }
  /// <summary>
  /// A pair of id and coordinate already in the map is skipped. A null level or a missing puzzle
  /// set adds nothing.
  /// </summary>
  public void AddRangeToAllPuzzleIds(IMssLevel level, LevelCoords lc, Multimap<string, LevelCoords> map = null)
  {
    var m = map ?? GetAllPuzzleIds();
    var puzzles = level?.PuzzleSet?.Puzzles;
    if (puzzles != null)
    {
      foreach (var puzzle in puzzles)
      {
        if (!m.Contains(puzzle.LichessId, lc))
        {
          m.Add(puzzle.LichessId, lc);
        }
      }
    }
  }

  /// <summary>
  /// Unlike GetAllSquareNames, this includes rank 0, so B0 is among the results.
  /// </summary>
  private static Li<string> GetBrettloseLevelCoords()
  {
    return Helper.OuterProduct(@"A B C D E F G H".Split(), @"0 1 2 3 4 5 6 7 8".Split(), (a, b) => a + b);
  }

  /// <summary>
  /// The board number is put in front of each square string, as in "1B3", and the result is parsed
  /// by LevelCoords. FindExerciseById builds keys in the same "1B0" form.
  /// </summary>
  public IEnumerable<LevelCoords> GetPossibleLevelCoords(int brettNum)
  {
    var half = GetBrettloseLevelCoords();
    return Helper.OuterProduct(brettNum.ToString(), half).Select(ll => new LevelCoords(ll));
  }
  /// <summary>
  /// Calls Level on every possible coordinate, so it can load each level of the board. On the first
  /// hit, a deep clone is kept under the board's B0 key and its puzzle set is cut down to the found
  /// puzzles. The original level keeps all of its puzzles.
  /// </summary>
  private IMssLevel FindExerciseById(int brettNum, string regex, bool shallIgnoreCase)
  {
    var c = GetPossibleLevelCoords(brettNum);
    IMssLevel ret = null;
    Li<PuzzleBase> foundPuzzles = null;
    foreach (var lc in c)
    {
      var level = Level(lc);
      foundPuzzles = level?.PuzzleSet?.FindPuzzleById(regex, shallIgnoreCase);
      if (foundPuzzles != null && !foundPuzzles.IsEmpty)
      {
        IMssLevel levelClone = level.DeepTClone<IMssLevel>();
        levels[new LevelCoords(brettNum + "B0")] = levelClone;
        levelClone.PuzzleSet.Clear();
        levelClone.PuzzleSet.AddRange(foundPuzzles);
        ret = levelClone;
        break;
      }
    }
    return ret;
  }


  private void FindDuplicates()
  {
    var b = GetAllPuzzleIds();

    foreach (var key in b.Keys)
    {
      if (b.TryGetValues(key, out var lli))
      {
        if (lli.Count > 1)
        {
          string.Join(',', lli.Select(l => l.ToString()));
        }
      }
    }
  }

  /// <summary>
  /// On first use, every level of every board is loaded. After that, the cached map is returned
  /// unchanged.
  /// </summary>
  private Multimap<string, LevelCoords> GetAllPuzzleIds()
  {
    if (allPuzzlesIds == null)
    {
      Multimap<string, LevelCoords> ret = new();
      foreach (int b in BrettNummern)
      {
        var coordses = this.GetPossibleLevelCoords(b);
        foreach (var coords in coordses)
        {
          var level = Level(coords);
          AddRangeToAllPuzzleIds(level, coords, ret);
        }
      }
      this.allPuzzlesIds = ret;
    }
    return allPuzzlesIds;
  }

  /// <summary>
  /// On a cache miss, the .lvlx file is copied only if it is missing, then the level is read and
  /// given its state. A null result is not cached, so a later call tries to read it again.
  /// </summary>
  public IMssLevel Level(LevelCoords lc)
  {
    IMssLevel ret;
    if (!levels.TryGetValue(lc, out ret))
    {
      // load Level over the lifetime of MssLevelProvider but once!
      CopyLevelFromAssets(lc, CopyOnlyIfLacking, null);
      ExLogger.Instance.LogInfo($"Reading Level {lc}");
      ret = MssLevelReader.Read(lc, this);
      if (ret != null)
      {
        int state = State(lc);
        ret.SetLevelState(state);
        levels.Add(lc, ret);
      }
    }
    return ret;
  }

  /// <summary>
  /// lss[brettNum] works as an index because LevelStatesForIniFile holds one entry for every number
  /// from 0 to the highest board number.
  /// </summary>
  public void WriteLevelStatesTo(Diss di)
  {
    var lss = LevelStatesForIniFile;
    foreach (var brettNum in BrettNummern)
    {
      di.Add("LevelStates~" + brettNum.ToString(), lss[brettNum]);
    }
  }

  /// <summary>
  /// A1 to H8 of every board are first seeded with Noch_nicht_geuebt, then values from di are laid
  /// over them. A null di leaves only the seeds. "OffeneLevels" entries always go to board 1.
  /// "LevelStates" lines are applied afterwards, so they win wherever both set a square.
  /// </summary>
  public void ReadLevelStatesFrom(Diss di)
  {
    foreach (int brettNum in BrettNummern)
    {
      for (char l = 'A'; l <= 'H'; l++)
      {
        for (int r = 1; r <= 8; r++)
        {
          // this is needed so we recognize if a levelBase exists for this file
          states[new LevelCoords(brettNum, "" + l + r)] = LsFlags.Noch_nicht_geuebt;
        }
      }
    }
    if (di != null)
    {
      // OffeneLevels=1B2~1C1~1D1
      foreach (var line in di.ToLines().Where(l => l.StartsWith("OffeneLevels")))
      {
        var ss = line.Split('=', 2);
        int brettNum1 = 1;
        // The first character of each entry is dropped, so "1B2" becomes "B2" followed by the open
        // state.
        var a1 = ss[1].Split('~').Select(p => p.Substring(1, 2) + MssLevel.STATE_OPEN_RED);
        var a2 = string.Join('~', a1);
        SetLevelStatesFromIniFile(brettNum1, a2);

      }
      // LevelStates~1=B130~C117~D155
      foreach (var line in di.ToLines().Where(l => l.StartsWith("LevelStates")))
      {
        var ss = line.Split('=', 2);
        // "LevelStates~1" yields board number 1.
        int brettNum1 = Helper.ToInt(ss[0].Split('~')[1]);
        SetLevelStatesFromIniFile(brettNum1, ss[1]);
      }
    }
  }

  /// <summary>
  /// levels.Add throws if a B0 key already exists, so each board's B0 may be added only once unless
  /// it is removed first.
  /// </summary>
  private void AddB0s(IEnumerable<int> brettNummern)
  {
    foreach (int brettNum in brettNummern)
    {
      var lc = new LevelCoords(brettNum, "B0");
      NullMssLevel level = new NullMssLevel(null, this, lc);
      this.levels.Add(lc, level);
      level.SetLevelState(CopyIfAppDateNewer);
    }
  }
  /// <summary>
  /// One string per index from 0 to the highest board number. Indices not in BrettNummern get an
  /// empty string. Each entry is the square followed by its state, joined by "~". For example, B1
  /// with state 30 gives "B130".
  /// </summary>
  private Liro<string> LevelStatesForIniFile
  {
    get
    {
      Li<string> ret = new();
      for (int i = 0; i <= BrettNummern.Max(); i++)
      {
        string item = "";
        if (i.IsContainedIn(BrettNummern))
        {
          foreach (var kvp in states.Where(k => k.Key.Brett == i))
          {
            item += kvp.Key.Square.ToString() + kvp.Value + "~";
          }
        }
        ret.Add(item.TrimEnd('~'));
      }
      return ret.ToLiro();
    }
  }

  /// <summary>
  /// The first two characters of an entry are the square and the rest is parsed as the state.
  /// Entries shorter than three characters are skipped. An empty string for board 1 is replaced by
  /// "C02~D02", which sets C0 and D0 to state 2.
  /// </summary>
  private void SetLevelStatesFromIniFile(int brettNum, string sstates)
  {
    // states=C027~D027
    if (sstates == "" && brettNum == 1)
    {
      sstates = "C02~D02";
    }
    foreach (string c1 in sstates.Split('~').ToLi())
    {
      if (c1.Length >= 3)
      {
        LevelCoords coords = new LevelCoords(brettNum, c1.Substring(0, 2));
        int state = Helper.ToInt(c1.Substring(2));
        states[coords] = state;
      }
    }
  }

  /// <summary>
  /// A missing key ending in '0', such as "1B0", defaults to 0. Any other missing key defaults to
  /// Noch_nicht_geuebt.
  /// </summary>
  public int State(LevelCoords lc)
  {
    Stopwatches.Start("LP.State");
    if (!states.TryGetValue(lc, out var ret))
    {
      ret = (lc.ToString().Last() == '0') ? 0 : LsFlags.Noch_nicht_geuebt; // for B0,
    }
    Stopwatches.Stop("LP.State");
    return ret;
  }

  public void SetState(LevelCoords lc, int state)
  {
    states[lc] = state;
  }

  /// <summary>
  /// names.txt is read once per board, then kept in names. An unknown square gets "???".
  /// </summary>
  private string Name(LevelCoords lc)
  {
    if (!names.TryGetValue(lc.Brett, out Dictionary<string, string> ret))
    {
      ret = ReadNames(lc.Brett);
      names[lc.Brett] = ret;
    }
    ret.TryGetValue(lc.Square.ToString(), out string name);
    return name ?? "???";
  }

  /// <summary>
  /// A loaded level serves as its own info. Otherwise a lightweight info object is returned whose
  /// state is read from this provider on each access, so no level file is read.
  /// </summary>
  public IMssLevelInfo LevelInfo(LevelCoords lc)
  {
    IMssLevelInfo ret = null;
    if (!levels.TryGetValue(lc, out IMssLevel level))
    {
      ret = new LevelProviderLevelInfo(this, lc, Name(lc));
    }
    else
    {
      ret = level;
    }
    return ret;
  }
  private string DirPrefix => AppStyle.Current.DirPrefix;
  private void CopyAlleBretterFromAssets(int flags)
  {
    foreach (var brett in BrettNummern)
    {
      CopyBrettFromAssets(brett, flags);
    }
  }
  public void CopyBrettFromAssets(int brettNum, int flags) // 1 = shortened Version
  {
    CopyBrettFromMauiAssets(brettNum, flags);
  }
  /// <summary>
  /// Copies names.txt and A0 to H8 .lvl files. A missing rank-0 file is neither logged nor listed,
  /// because reihe 0 suppresses that branch.
  /// </summary>
  private Li<string> CopyBrettFromMauiAssets(int brettNum, int flags) // 1 = shortened Version
  {
    ExLogger.Instance.LogInfo("CopyBrettFromMauiAssets");
    Stopwatches.Start("CopyBrettFromMauiAssets");
    Li<string> notfound = new Li<string>();
    string dirNameInAssets = DirPrefix + brettNum.ToString();
    Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, dirNameInAssets));
    CopyFileFromAssets(dirNameInAssets, "names.txt", 1, null, flags);
    for (char l = 'A'; l <= 'H'; l++)
    {
      for (int r = 0; r <= 8; r++)
      {
        string filename = "" + l + r + ".lvl";
        CopyFileFromAssets(dirNameInAssets, filename, r, notfound, flags);
      }
    }
    Stopwatches.Stop("CopyBrettFromMauiAssets");
    return notfound;
  }

  /// <summary>
  /// reihe is (int)Square.Reihe minus one. A value of 0 there suppresses the not-found log.
  /// </summary>
  private void CopyLevelFromAssets(LevelCoords lc, int flags, Li<string> notfound)
  {
    var dirname = DirPrefix + lc.Brett.ToString();
    var filename = lc.Square.ToString() + ".lvlx";
    CopyFileFromAssets(dirname, filename, (int)lc.Square.Reihe - 1, notfound, flags);
  }

  public static Li<string> ListAssetsDir(string dirInAssets)
  {
    return MssFileSys.Instance.ListAssetsDir(dirInAssets);
  }


  /// <summary>
  /// If the destination exists, the checks run in this order. CopyOnlyIfLacking blocks the copy.
  /// Without ForceCopy, CopyIfAppDateNewer copies when BuildDate is later than the file's write
  /// time; otherwise the file is copied only if its first line is null or starts with
  /// "LVLI.AAChanged=". ForceCopy deletes the destination first. Example: flags 8|16 copies
  /// nothing, because CopyOnlyIfLacking is tested first.
  /// </summary>
  public static void CopyFileFromAssets(
    string dirInAssets, // like 1 B0
    string fileName, // like A0.lvl
    int reihe, // A0.lvl is 0, A1.lvl is 1, ..., names.txt is 1
    Li<string> notfound, int flags
    )
  {
    var targetDir = Path.Combine(FileSystem.AppDataDirectory, dirInAssets);
    Directory.CreateDirectory(targetDir);
    string srcFile = Path.Combine(dirInAssets, fileName);
    string destFile = Path.Combine(targetDir, fileName);
    bool doCopy = true;
    if (MssFileSys.Instance.Exists(destFile))
    {
      if (flags.HasFlag(CopyOnlyIfLacking))
      {
        doCopy = false;
      }
      else if (!flags.HasFlag(ForceCopy))
      {
        if (flags.HasFlag(CopyIfAppDateNewer))
        {
          var dt = File.GetLastWriteTime(destFile);
          doCopy = AppStyle.BuildDate > dt;
        }
        else
        {
          var x = MssFileSys.Instance.ReadFirstLine(destFile);
          doCopy = x == null || x.StartsWith("LVLI.AAChanged=");
        }
      }
      else
      {
        File.Delete(destFile);
      }
    }
    if (doCopy)
    {
      // If the source is missing after ForceCopy has deleted the destination, the destination
      // stays deleted.
      if (MssFileSys.Instance.AppPackageFileExists(srcFile))
      {
        // read from Assets and write file with content from assets
        ExLogger.Instance.LogInfo("Copying File from Assets " + Path.Combine(dirInAssets, Path.GetFileName(srcFile)));
        using (Stream ms = MssFileSys.Instance.OpenAppPackageFile(srcFile))
        {
          // .bin files are copied byte for byte. Text files go through ShortenIfNeeded, and
          // WriteAllText is told whether the text came back unchanged.
          if (srcFile.EndsWith(".bin"))
          {
            // we need the original file as is, will not work if shortened
            using (FileStream target = File.Create(destFile))
            {
              ms.CopyTo(target);
            }
          }
          else
          {
            using (StreamReader sr = new StreamReader(ms))
            {
              var x = sr.ReadToEnd();
              var xx = ShortenIfNeeded(x, flags, fileName);
              MssFileSys.Instance.WriteAllText(destFile, xx, x == xx);
            }
          }
        }
      }
      else if (reihe != 0)
      {
        ExLogger.Instance.LogError("File " + fileName + " not existing in raw resources.");
        notfound?.Add(Path.GetFileNameWithoutExtension(fileName));
      }
    }
  }

  /// <summary>
  /// Only .lvl and .lvlx files with a Shorten flag are changed. The counter starts at 100000 and
  /// drops by one per line; at the [Puzzles] line it is reset to 1, 2 or 4, with ShortenTo1 taking
  /// precedence. Trace for ShortenTo2: at [Puzzles] the counter becomes 2, the next line takes it
  /// to 1, and the one after to 0 and stops. So [Puzzles] and two lines after it are kept, and the
  /// result is returned decrypted.
  /// </summary>
  private static string ShortenIfNeeded(string contents, int flags, string fileName)
  {
    if (fileName.EndsWith("lvl") || fileName.EndsWith("lvlx"))
    {
      if (flags.HasFlag(ShortenTo1) || flags.HasFlag(ShortenTo2) || flags.HasFlag(ShortenTo4))
      {
        contents = Encryptor.Instance.DecryptAndExpand(contents);
        var parts = contents.Split('\n');
        Li<string> x = new Li<string>();
        int i = 100000;
        foreach (var part in parts)
        {
          i--;
          x.Add(part);
          if (part.StartsWith("[Puzzles]"))
          {
            if (flags.HasFlag(ShortenTo1))
              i = 1;
            else if (flags.HasFlag(ShortenTo2))
              i = 2;
            else if (flags.HasFlag(ShortenTo4))
              i = 4;
          }
          if (i <= 0)
            break;
        }
        contents = string.Join('\n', x);
      }
    }
    return contents;
  }

  /// <summary>
  /// Each line is a key and a name separated by the first space, with '§' in exact names turned
  /// into a space. Keys containing any of * . + - [ ] become anchored regexes. These regexes fill
  /// only squares with no exact entry, and a later matching regex overwrites an earlier one.
  /// </summary>
  private Dictionary<string, string> ReadNames(int brettNum)
  {
    CopyFileFromAssets(DirPrefix + brettNum.ToString(), "names.txt", 1, null, 0);
    string uri = Path.Combine(MssLevelReader.GetFullTargetDirForBrett(brettNum), "names.txt");
    var ss = MssFileSys.Instance.ReadAllLines(uri);
    Dictionary<string, string> ret = new();
    Li<Tuple<System.Text.RegularExpressions.Regex, string>> regexes = new();
    foreach (string line in ss)
    {
      if (string.IsNullOrWhiteSpace(line))
        continue;
      var n = line.Split(' ', 2);
      if (n[0].ContainsAny("*.+-[]".ToCharArray()))
      {
        regexes.Add(new Tuple<System.Text.RegularExpressions.Regex, string>(new System.Text.RegularExpressions.Regex("^" + n[0] + "$"), n[1]));
      }
      else
      {
        ret[n[0]] = n[1].Replace('§', ' ');
      }
    }
    if (regexes.Count > 0)
    {
      foreach (string sqn in this.GetAllSquareNames().Except(ret.Keys))
      {
        foreach (var rsn in regexes)
        {
          if (rsn.Item1.IsMatch(sqn))
          {
            ret[sqn] = rsn.Item2;
          }
        }
      }
    }
    return ret;
  }

  /// <summary>
  /// Only ranks 1 to 8 are listed, so rank-0 squares never receive a regex name.
  /// </summary>
  private Li<string> GetAllSquareNames()
  {
    return Helper.OuterProduct(@"A B C D E F G H".Split(), @"1 2 3 4 5 6 7 8".Split(), (a, b) => a + b);
  }
}

/// <summary>
/// Reads the state from the provider on each access instead of keeping a copy.
/// </summary>
internal class LevelProviderLevelInfo : IMssLevelInfo
{
  /// <summary>
  /// IsContainedIn checks exact values, so only these three states count as finished.
  /// </summary>
  private static int[] finishedStates = new int[] { LsFlags.Unlocked_by_WillKnow, LsFlags.Failed, 32 };
  private readonly MssLevelProvider levelProvider;

  public LevelProviderLevelInfo(MssLevelProvider lp, LevelCoords lc, string name)
  {
    this.levelProvider = lp;
    this.Coords = lc;
    this.Name = name;
  }
  public string Name { get; }
  public bool IsFinished => SIsFinished(this.LevelState);

  public static bool SIsFinished(int levelState)
  {
    return levelState.IsContainedIn(finishedStates);
  }

  public LevelCoords Coords { get; }

  public int LevelState => this.levelProvider.State(this.Coords);

  public override string ToString()
  {
    return $"{Coords} {Name} State={LevelState}";
  }
}
