/*
 * Holds a level's info (name, points, bonus) and reads and writes its file. Read parses everything
 * before the "[Puzzles]" line as prefixed level-info pairs and passes the rest to the subclass's
 * FromLines. Write produces the same layout. The level state is kept only in memory and is set
 * through SetLevelState.
 */
using PuzzlePecker;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// A level and its file: the level-info lines "LVLI.key=value" (typ, name, pkt, bonus), then
/// "[Puzzles]" and the lines that the subclass reads and writes.
/// </summary>
[Serializable]
internal abstract class MssLevel : IMssLevel
{
    public const int STATE_OPEN_RED = 2;
    private const string levelInfoPrefix = "LVLI.";
    private const string puzzlesHeader = "[Puzzles]";
    private int levelState;

    protected MssLevel(Diss args, MssLevelProvider provider, LevelCoords lc)
    {
        LevelInfo = args ?? new Diss();
        Coords = lc;
    }

    /// <summary>
    /// Not yet practised and open.
    /// </summary>
    public static int[] StatesLeftTodo { get; } = { LsFlags.Noch_nicht_geuebt, STATE_OPEN_RED };

    protected Diss LevelInfo { get; }
    public LevelCoords Coords { get; }
    /// <summary>
    /// Spaces are stored as '§' in the file. A missing name gives an empty string.
    /// </summary>
    public string Name => LevelInfo["name"]?.Replace('§', ' ') ?? "";
    public int LevelState => levelState;
    public bool IsFinished => LevelProviderLevelInfo.SIsFinished(LevelState);
    public virtual PuzzleSet PuzzleSet => null;

    public void SetLevelState(int state) => levelState = state;

    /// <summary>
    /// whichExercise is not read, so every solved exercise earns the same "pkt" value.
    /// </summary>
    public int GetPunkte(bool isSuccess, int whichExercise) => isSuccess ? LevelInfo.Int("pkt") : 0;

    public int GetBonus(bool isSuccess) => isSuccess ? LevelInfo.Int("bonus") : 0;

    public void Read(string fullPath)
    {
        var lines = MssFileSys.Instance.ReadAllLines(fullPath);
        // Without the header, the whole file is level info and the subclass gets an empty list.
        // With it, the header line itself goes to neither part.
        int header = Array.IndexOf(lines, puzzlesHeader);
        LevelInfo.FromLines(header < 0 ? lines : lines[..header], levelInfoPrefix);
        FromLines(header < 0 ? new Li<string>() : lines[(header + 1)..].ToLi(), LevelInfo["typ"]);
    }

    public void Write(string fullPath)
    {
        var lines = LevelInfo.ToLines(levelInfoPrefix);
        lines.Add(puzzlesHeader);
        lines.AddRange(ToLines());
        MssFileSys.Instance.WriteAllLines(fullPath, lines);
    }

    protected abstract void FromLines(Li<string> lines, string typ);

    protected abstract Li<string> ToLines();

    public override string ToString() => $"{Coords} {Name} State={LevelState}";
}
