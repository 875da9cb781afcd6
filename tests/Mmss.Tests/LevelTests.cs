/*
 * Tests the level provider, the game flow of MssSpiel, the day streak, and the parsing in the
 * styles. Level files are copied from the packaged Raw folder into this instance's app data on
 * first use and read from there afterwards. Game progress goes through TestGrafik's saved lines,
 * so handing those lines to a second TestGrafik simulates a restart.
 */
using ChessBasis;
using ChessKnocker;
using MauiApp1;
using WelmeTor;

namespace Mmss.Tests;

public class LevelTests : AppDataTest
{
    /// <summary>
    /// The text is a board number followed by a square, as in "1A1".
    /// </summary>
    static LevelCoords Lc(string s) => new(s);

    /// <summary>
    /// MssSpiel is built through its non-public constructor.
    /// </summary>
    static MssSpiel NewSpiel() => (MssSpiel)Activator.CreateInstance(typeof(MssSpiel), true);

    static int State(MssSpiel sp, string square) => sp.LevelInfo(Feld.Create(square)).LevelState;

    [Fact]
    public void LevelIsCopiedToAppDataReadBackAndShortened()
    {
        var lp = new TestGrafik().LevelProvider;
        // The first access copies S1/A1.lvlx into app data.
        var level = lp.Level(Lc("1A1"));
        Assert.True(File.Exists(Path.Combine(AppData, "S1", "A1.lvlx")));
        Assert.Equal("Springergabel", level.Name);
        Assert.Equal(3, level.PuzzleSet.Puzzles.Count);
        Assert.Equal("SgA11", level.PuzzleSet.Puzzles[0].LichessId);

        // the app-data copy is the one read, also by a new provider
        level.PuzzleSet.Puzzles[0].Tries = 7;
        ((MssLevel)level).Write(MssLevelReader.GetFullTargetPathForLevel(Lc("1A1")));
        // The new provider reads the changed copy, not the packaged file.
        Assert.Equal(7, new TestGrafik().LevelProvider.Level(Lc("1A1")).PuzzleSet.Puzzles[0].Tries);

        // ForceCopy overwrites the copy and ShortenTo1 keeps one puzzle, so Tries is back to 0.
        MssLevelProvider.CopyFileFromAssets("S1", "A1.lvlx", 1, null, MssLevelProvider.ShortenTo1 | MssLevelProvider.ForceCopy);
        var shortened = new TestGrafik().LevelProvider.Level(Lc("1A1"));
        Assert.Equal(0, Assert.Single(shortened.PuzzleSet.Puzzles).Tries);
        Assert.Equal("Springergabel", shortened.Name);
    }

    [Fact]
    public void GameOpensLevelsGivesPointsAndContinuesAfterARestart()
    {
        var g = new TestGrafik();
        var sp = NewSpiel();
        sp.Starte(g);
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, sp.State);
        Assert.Equal(1, g.BoardShown);
        // A1 to C1 start in state 2 and D1 in state 1.
        Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "A1", "B1", "C1", "D1" }.Select(s => State(sp, s)));

        // A level in state 1 cannot be chosen, so the board keeps waiting.
        sp.SelectLevel(Feld.Create("D1"));
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, sp.State);
        sp.SelectLevel(Feld.Create("B1"));
        Assert.Equal(MssState.AufgabeOffen, sp.State);
        Assert.Same(sp.CurrentLevel, g.Played);
        Assert.Equal(3, g.Played.PuzzleSet.Puzzles.Count);

        sp.ExerciseIsStarting();
        var p = sp.EndExercise(true, 0);
        // The first correct answer is worth 11 + 5 = 16 points. The second gives 18, a wrong one
        // 0, so the saved total is 34.
        Assert.Equal((11, 0, 0, 5), (p.Exercise, p.SeriesCorrect, p.ContinuousDays, p.Fast));
        Assert.Equal(18, sp.EndExercise(true, 1).Sum);
        Assert.Equal(0, sp.EndExercise(false, 2).Sum);
        Assert.Contains("SpielPunkte=34", g.Saved);

        // Finishing the level adds 60, for 94 in all.
        Assert.Equal(60, sp.EndLevel(true));
        Assert.Equal(MssState.AufgabeUndLevelFertig, sp.State);
        Assert.Equal(8, State(sp, "B1"));
        Assert.True(sp.LevelInfo(Feld.Create("B1")).IsFinished);
        // Finishing B1 opens B2.
        Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "A1", "B2", "C1", "D1" }.Select(s => State(sp, s)));
        Assert.Equal(94, sp.Punkte);

        var g2 = new TestGrafik { Saved = g.Saved };
        var sp2 = NewSpiel();
        sp2.Starte(g2);
        Assert.Equal(94, sp2.Punkte);
        // After the restart the cursor returns to the last level played.
        Assert.Equal(Lc("1B1"), sp2.Brett.Cursor);
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, sp2.State);
        Assert.Equal(new[] { 2, 8, 2, 2, 1 }, new[] { "A1", "B1", "B2", "C1", "D1" }.Select(s => State(sp2, s)));
    }

    /// <summary>
    /// Plays one correct exercise, then rewrites the saved streak length (NumDOCU) and the date of
    /// the last exercise (LastDou) and restarts. It returns the streak given by the next correct
    /// exercise. The restart resumes the open level, so no selection is needed.
    /// </summary>
    int ContinuousDaysAfterRestart(int savedDays, int daysAgo)
    {
        var g = new TestGrafik();
        var sp = NewSpiel();
        sp.Starte(g);
        sp.SelectLevel(Feld.Create("A1"));
        sp.EndExercise(true, 0);
        var saved = g.Saved.Select(l => l.StartsWith("NumDOCU=") ? "NumDOCU=" + savedDays
            : l.StartsWith("LastDou=") ? "LastDou=" + DateTime.Now.AddDays(-daysAgo).ToString("o") : l).ToLi();
        var g2 = new TestGrafik { Saved = saved };
        var sp2 = NewSpiel();
        sp2.Starte(g2);
        Assert.Equal(MssState.AufgabeOffen, sp2.State);
        Assert.Same(sp2.CurrentLevel, g2.Played);
        return sp2.EndExercise(true, 0).ContinuousDays;
    }

    [Fact]
    public void DayStreakGrowsOnTheNextDayAndResetsAfterAGap()
    {
        // The same day keeps 5, the next day makes 6, and a gap of two days resets the streak to
        // 0.
        Assert.Equal(5, ContinuousDaysAfterRestart(5, 0));
        Assert.Equal(6, ContinuousDaysAfterRestart(5, 1));
        Assert.Equal(0, ContinuousDaysAfterRestart(5, 2));
    }

    [Fact]
    public void ProviderMarksOpensResetsAndNamesLevels()
    {
        var lp = new TestGrafik().LevelProvider;
        lp.ReadLevelStatesFrom(null);
        lp.MarkAsDone("1:A1-C3E2");
        Assert.All(new[] { "1A1", "1B2", "1C3", "1E1", "1E2" }, s => Assert.Equal(8, lp.State(Lc(s))));
        // then the next levels open beside the last one marked: in its file, right and left
        Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "1E3", "1F1", "1D1", "1G1" }.Select(s => lp.State(Lc(s))));

        lp.OpenAllLevels(1);
        // OpenAllLevels reaches every square up to H8.
        Assert.Equal(MssLevel.STATE_OPEN_RED, lp.State(Lc("1H8")));
        lp.ResetAll(1);
        Assert.Equal(1, lp.State(Lc("1A1")));
        // After ResetAll, all 64 squares of board 1 are to do again.
        Assert.Equal(64, lp.NumLeftTodoLevels(1));

        Assert.Equal("Springergabel", lp.LevelInfo(Lc("1D5")).Name);
        Assert.Equal("Gabel", lp.LevelInfo(Lc("1H1")).Name);
    }

    [Fact]
    public void ExercisesAreFoundByIdIntoB0()
    {
        var lp = new TestGrafik().LevelProvider;
        // Only existing puzzle ids are found.
        Assert.True(lp.IsExerciseExisting("SgC12"));
        Assert.False(lp.IsExerciseExisting("SgC19"));
        // The search ignores case. The result is a one-puzzle level placed at row 0, B0, off the
        // 8×8 board, while C1's own level keeps its three puzzles.
        var found = lp.FindExerciseByIdInAllBretter("sgc12");
        Assert.Equal("SgC12", Assert.Single(found.PuzzleSet.Puzzles).LichessId);
        Assert.Same(found, lp.Level(Lc("1B0")));
        Assert.Equal(3, lp.Level(Lc("1C1")).PuzzleSet.Puzzles.Count);
        Assert.Null(lp.FindExerciseByIdInAllBretter("nothing"));
    }

    [Fact]
    public void StylesParseDatesArrowTimesAndColours()
    {
        // The date is read from the yyMMdd part after the dash; DateFromVersion also reads the
        // HHmm after the T.
        Assert.Equal(new DateTime(2024, 3, 9), AppStyle.DateFromKürzelAndVersion("SG-240309"));
        Assert.Equal(new DateTime(2024, 3, 9, 15, 30, 0), AppStyle.DateFromVersion("240309T1530"));
        Assert.Equal(new DateTime(2018, 4, 11), AppStyle.DateFromKürzelAndVersion("SG"));
        Assert.Matches(@"^\d{6}T\d{4}$", AppStyle.VersionNumber);   // the build's UTC time
        // The build date lies within the last day.
        Assert.InRange(AppStyle.BuildDate, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow);

        var mittel = AnimationStyle.Styles.Single(s => s.Name == "mittel");
        // ArrowMs gives one value for each BlindTyp, in the enum's order.
        Assert.Equal(new uint[] { 1000, 2000, 3000, 10000, 10000 }, Enum.GetValues<BlindTyp>().Select(mittel.ArrowMs));
        Assert.Equal(24000u, AnimationStyle.Styles[^1].ArrowMs(BlindTyp.Blind));
        Assert.Equal(0u, AnimationStyle.Styles[2].ResultLabelMs);

        var label = new Label();
        // The label sits in a page so that resource lookup can climb from it.
        _ = new ContentPage { Content = label };
        label.Resources["BoardLevelSpringergabelColor"] = Colors.HotPink;
        // The fallback colour is found in the application's resources, so Application.Current must
        // be set.
        Application.Current = new Application();
        Application.Current.Resources["BoardLevelDefaultColor"] = Colors.Thistle;
        // Spaces are dropped to form the key "BoardLevelSpringergabelColor", and the English name
        // "KnightFork" resolves to the same key. An unknown type falls back to the default colour.
        Assert.Equal(Colors.HotPink, label.FindColorForExerciseType("Springer gabel"));
        Assert.Equal(Colors.HotPink, label.FindColorForExerciseType("KnightFork"));
        Assert.Equal(Colors.Thistle, label.FindColorForExerciseType("Unbekannt?"));
    }
}
