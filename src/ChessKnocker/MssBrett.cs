using ChessBasis;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// One board of levels (files A to H, ranks 0 to 8) with a cursor on the level played last.
/// </summary>
internal class MssBrett
{
    private readonly MssLevelProvider lp;

    /// <summary>
    /// A new board: the cursor on B0 and the first levels open. Creating levels from text is not
    /// part of this app, so text and toCreate are not read.
    /// </summary>
    public MssBrett(MssLevelProvider lp, int brettNum, string text, Li<string> toCreate, bool flag)
        : this(lp, new LevelCoords(brettNum, "B0"), null)
    {
        lp.OpenLevels(Cursor);
    }

    /// <summary>
    /// A board restored with its cursor; the level states are already in the provider.
    /// </summary>
    public MssBrett(MssLevelProvider lp, LevelCoords cursor, Diss diss)
    {
        this.lp = lp;
        Cursor = cursor;
        CurrentLevel = lp.Level(cursor);
    }

    public int BrettNum => Cursor.Brett;
    public LevelCoords Cursor { get; private set; }
    public LevelCoords B0Coords => new(BrettNum, "B0");
    public IMssLevel CurrentLevel { get; private set; }

    public IMssLevel Level(Feld square) => lp.Level(new LevelCoords(BrettNum, square));

    public IMssLevelInfo LevelInfo(Feld square) => lp.LevelInfo(new LevelCoords(BrettNum, square));

    /// <summary>
    /// True, with the cursor moved there, when the square's level exists and is open.
    /// </summary>
    public bool SelectLevel(Feld square)
    {
        if (lp.State(new LevelCoords(BrettNum, square)) != MssLevel.STATE_OPEN_RED)
            return false;
        var level = Level(square);
        if (level == null)
            return false;
        Cursor = new LevelCoords(BrettNum, square);
        CurrentLevel = level;
        return true;
    }

    public void LevelFinished(LevelCoords lc, int state)
    {
        lp.SetState(lc, state);
        lp.Level(lc)?.SetLevelState(state);
        lp.OpenLevels(lc);
    }

    /// <summary>
    /// Writes the current level's file with its puzzles' counters.
    /// </summary>
    public void WriteCurrentLevel()
    {
        if (CurrentLevel?.PuzzleSet != null)
            ((MssLevel)CurrentLevel).Write(MssLevelReader.GetFullTargetPathForLevel(Cursor));
    }
}
