/*
 * Runs the puzzle game as a singleton state machine that drives an IMssGrafik front end. Starte
 * loads the saved game and either begins board 1 or resumes, and SelectLevel opens a level.
 * EndExercise and EndLevel score results into Punkte. Every actual change of State notifies the
 * graphics and saves the whole game state, so grafik must be set by Starte, StarteNeues or
 * SpieleAltesWeiter before State or any grafik! member is used.
 */
using System.Diagnostics;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// Point breakdown for one finished exercise. Sum is fixed at construction and is the amount
/// EndExercise adds to the game total.
/// </summary>
public class ExerciseEndePunkte
{
    public readonly int Exercise;
    public readonly int SeriesCorrect;
    public readonly int ContinuousDays;
    public readonly int Fast;
    public readonly int Sum;
    public ExerciseEndePunkte(int exercise, int seriesCorrect, int continuousDays, int fast)
    {
        Exercise = exercise;
        SeriesCorrect = seriesCorrect;
        ContinuousDays = continuousDays;
        Fast = fast;
        Sum = exercise + seriesCorrect + continuousDays + fast;
    }

    public override string ToString()
    {
        return $"Ex:{Exercise} Ser:{SeriesCorrect} Cont:{ContinuousDays} Fast:{Fast} Sum:{Sum}";
    }
}

internal class MssSpiel : IMssSpiel
{
    /// <summary>
    /// Keys for the saved game state. SpielStandToLines writes them and RestoreSpielStand reads
    /// them back.
    /// </summary>
    private const string kSpielPunkte = "SpielPunkte";
    private const string kNumCorrSer = "NumCorrSer";
    private const string kDocu = "NumDOCU";
    private const string kLastDou = "LastDou";
    private const string kSpielCursor = "SpielCursor";

    private MssState state;
    private MssBrett? brett;
    private IMssGrafik? grafik;
    /// <summary>
    /// Measures the time since ExerciseIsStarting for the speed bonus in GetPointsForFast.
    /// </summary>
    private Stopwatch stopwatchForExercise = new();

    private MssSpiel() { }

    public void Starte(IMssGrafik grafik)
    {
        Stopwatches.Start("Spiel.Starte-1");
        this.grafik = grafik;

        var diss = grafik.LiesSpielStand();
        Stopwatches.Next("Spiel.Starte-2");
        grafik.LevelProvider.ReadLevelStatesFrom(diss);
        Stopwatches.Next("Spiel.Starte-3");

        // A saved score of zero is treated as having no saved game, so play restarts on board 1.
        if (diss.Int(kSpielPunkte) == 0)
            StarteNeues(1, grafik);
        else
            SpieleAltesWeiter(grafik);
        Stopwatches.Stop("Spiel.Starte-3");
    }

    public void StarteNeues(int brettNum, IMssGrafik grafik)
    {
        ExLogger.Instance.LogInfo($"MssSpiel.StarteNeues brett={brettNum}");
        try
        {
            this.grafik = grafik;

            brett = new(grafik.LevelProvider, brettNum, null, null, false);
            Punkte = 0;
            // The board and points are set first, because the State setter saves them.
            State = MssState.LevelbrettWarteAufAuswahl;
            grafik.StarteSpiel();
            Run();
        }
        catch (Exception ex)
        {
            ExLogger.Instance.LogException(ex);
        }
    }

    private void CreateLevels(int brettNum, Li<string> toCreate)
    {
        string text = MssBrettCreation.GetText(brettNum);
        brett = new(grafik!.LevelProvider, brettNum, text, toCreate, false);
    }

    public MssBrett? Brett => brett;

    public void ÖffneAlleLevel()
    {
        grafik!.LevelProvider.OpenAllLevels(brett!.BrettNum);
    }

    public void SpieleAltesWeiter(IMssGrafik grafik)
    {
        this.grafik = grafik;
        RestoreSpielStand();
        grafik.StarteSpiel();
        Run();
    }

    private void RestoreSpielStand()
    {
        Stopwatches.Start("Spiel.RestoreSpielStand-1");
        Diss diss = grafik!.LiesSpielStand();

        Punkte = diss.Int(kSpielPunkte);
        NumCorrectSerie = diss.Int(kNumCorrSer);
        DaysOfContinuousUsage = diss.Int(kDocu);
        // If no date is stored, it defaults to now. A last save yesterday extends the daily
        // streak, a gap of more than one day resets it, and a save from today leaves it unchanged.
        var lastDou = diss.DateTime(kLastDou, DateTime.Now);
        if (lastDou.Date.AddDays(1) == DateTime.Now.Date)
            DaysOfContinuousUsage++;
        else if (lastDou.Date.AddDays(1) < DateTime.Now.Date)
            DaysOfContinuousUsage = 0;

        var lc = new LevelCoords(diss[kSpielCursor]);
        ExLogger.Instance.LogInfo($"MssSpiel.RestoreSpielStand c={lc}");
        Stopwatches.Next("Spiel.RestoreSpielStand-2");
        brett = new(grafik.LevelProvider, lc, diss);
        Stopwatches.Next("Spiel.RestoreSpielStand-3");
        // An unfinished or absent current level is reopened. Setting State first saves, and the
        // later SelectLevel then starts the level in the graphics.
        if (brett.CurrentLevel == null || !brett.CurrentLevel.IsFinished)
        {
            State = MssState.AufgabeOffen;
            SelectLevel(brett.Cursor);
        }
        else
        {
            State = MssState.LevelbrettWarteAufAuswahl;
        }
        Stopwatches.Stop("Spiel.RestoreSpielStand-3");
    }

    public void Run()
    {
        // Shows the level board instead of a level when there is nothing open to play, or when the
        // cursor is on the board's B0Coords square.
        if (brett!.CurrentLevel == null || brett.CurrentLevel.IsFinished || brett.Cursor == brett.B0Coords)
            grafik!.ZeigeLevelBrett();
    }

    public void SelectLevel(LevelCoords c)
    {
        // Only the square of c is used. The board is always the current brett, which is why the
        // Feld overload can pass board 1.
        if (brett!.SelectLevel(c.Square))
        {
            State = MssState.AufgabeOffen;
            grafik!.SpieleLevel(brett.CurrentLevel!);
        }
    }

    public void SelectLevel(ChessBasis.Feld s)
    {
        SelectLevel(new LevelCoords(1, s));
    }

    public int Punkte { get; private set; }
    private int NumCorrectSerie { get; set; }
    private int DaysOfContinuousUsage { get; set; }

    private void AddPunkte(int toAdd)
    {
        Punkte += toAdd;
    }

    public void ExerciseIsStarting()
    {
        stopwatchForExercise.Restart();
    }

    private int GetPointsForFast(bool isSuccess)
    {
        int sum = 0;
        if (isSuccess)
        {
            // Integer division truncates, so 9,999 ms counts as 9 s and earns 5 points. 80 s or
            // more earns nothing, as does any failure.
            long secs = stopwatchForExercise.ElapsedMilliseconds / 1000;
            if (secs < 10)
                sum = 5;
            else if (secs < 20)
                sum = 3;
            else if (secs < 40)
                sum = 2;
            else if (secs < 80)
                sum = 1;
        }

        return sum;
    }

    public ExerciseEndePunkte EndExercise(bool isSuccess, int whichExercise)
    {
        stopwatchForExercise.Stop();

        // A failure also zeroes the day-streak and speed parts below, so a failed exercise only
        // earns what the level's GetPunkte gives for failure.
        NumCorrectSerie = isSuccess ? NumCorrectSerie + 1 : 0; // failure resets the correct series
        // The series bonus starts at the second success in a row. For example, with a level giving
        // 10, the third straight success after 15 s with a 4-day streak scores 10 + 3 + 4 + 3 =
        // 20.
        var correctSerie = NumCorrectSerie >= 2 ? NumCorrectSerie : 0;
        var continuousDays = isSuccess ? DaysOfContinuousUsage : 0;
        var fast = GetPointsForFast(isSuccess);

        ExerciseEndePunkte epk = new(CurrentLevel!.GetPunkte(isSuccess, whichExercise), correctSerie, continuousDays, fast);
        AddPunkte(epk.Sum);
        // Saves directly, since the state does not change here and the State setter would not
        // save.
        SchreibeSpielStand();
        return epk;
    }

    private Li<string> SpielStandToLines()
    {
        // The current time is written as the last-use date that RestoreSpielStand compares against
        // for the daily streak.
        var diss = new Diss("", "");
        diss.Add(kSpielPunkte, Punkte);
        diss.Add(kNumCorrSer, NumCorrectSerie);
        diss.Add(kDocu, DaysOfContinuousUsage);
        diss.Add(kLastDou, DateTime.Now);
        // The cursor and level states are only written once a board exists.
        if (brett != null)
        {
            diss.Add(kSpielCursor, brett.Cursor.ToString());
            grafik!.LevelProvider.WriteLevelStatesTo(diss);
        }

        return diss.ToLines("");
    }

    private void SchreibeSpielStand()
    {
        Stopwatches.Start("Spiel.SchreibeSpielStand");
        grafik!.SchreibeSpielStand(SpielStandToLines());
        brett?.WriteCurrentLevel();
        Stopwatches.Stop("Spiel.SchreibeSpielStand");
    }

    public int EndLevel(bool isSuccess)
    {
        // The bonus is not saved here. It reaches storage through the State setter below, which
        // saves only if the state actually differs.
        int punkte = CurrentLevel!.GetBonus(isSuccess);
        AddPunkte(punkte);

        brett!.LevelFinished(brett.Cursor, isSuccess ? LsFlags.Unlocked_by_WillKnow : LsFlags.Failed);
        State = MssState.AufgabeUndLevelFertig;
        return punkte;
    }

    public IMssLevel? CurrentLevel => brett!.CurrentLevel;
    [DebuggerStepThrough]
    public IMssLevel? Level(ChessBasis.Feld sq) => brett!.Level(sq);
    [DebuggerStepThrough]
    public IMssLevelInfo? LevelInfo(ChessBasis.Feld sq) => brett!.LevelInfo(sq);

    public MssState State
    {
        get => state;
        set
        {
            Stopwatches.Start("Spiel.State.set");
            // Repeating the current state is a no-op: no log, no redraw and no save.
            if (state != value)
            {
                Stopwatches.Start("Spiel.State.set.LogInfo");
                ExLogger.Instance.LogInfo($"MssState changing from {state} -> {value}");
                Stopwatches.Stop("Spiel.State.set.LogInfo");
                state = value;
                grafik!.StateChanged();
                SchreibeSpielStand();
            }
            Stopwatches.Stop("Spiel.State.set");
        }
    }

    public override string ToString()
    {
        return $"Sp: {Punkte} {CurrentLevel}";
    }

    /// <summary>
    /// The single shared game instance. Its constructor is private.
    /// </summary>
    public static MssSpiel Instance = new();
}
