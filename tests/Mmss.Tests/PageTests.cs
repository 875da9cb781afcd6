/*
 * Drives the whole app through a PhoneHost: it taps screen coordinates, reads the screen back as
 * text lines, and checks the game state and board squares that result. PageTest supplies the
 * helpers. Start replaces the MssSpiel singleton and starts a new host, and every other helper
 * reads the page that Start created, so Start must come first in each test. PageTests covers the
 * level board, solving puzzles, restarting the app and question levels. EngineGamePageTests
 * switches AppStyle.Current to the first style by reflection for engine games and restores the
 * earlier value in Dispose.
 */
using System.Reflection;
using ChessBasis;
using ChessKnocker;
using Example;
using MauiApp1;

namespace Mmss.Tests;

/// <summary>
/// The app as the phone runs it: MauiProgram, App, window and shell, touched through the host.
/// </summary>
public abstract class PageTest : AppDataTest
{
    /// <summary>
    /// Null until Start runs, which is why Dispose quits it only through a null check.
    /// </summary>
    internal PhoneHost Host;

    /// <summary>
    /// Throws if the host's page is not a MainPage, and fails before Start because Host is still
    /// null.
    /// </summary>
    internal MainPage Page => (MainPage)Host.Page;

    /// <summary>
    /// A new start of the app (a new process: a new game instance).
    /// </summary>
    internal void Start()
    {
        // The true argument lets Activator call a non-public constructor, so each Start begins
        // with a new game object instead of the one from an earlier test or start. Points and
        // levels still carry over, as the restart test shows.
        MssSpiel.Instance = (MssSpiel)Activator.CreateInstance(typeof(MssSpiel), true);
        Host = new PhoneHost();
        Host.Start();
    }

    /// <summary>
    /// The board squares are the BrettFeld children of the page's AbsoluteLayout; any other
    /// children are skipped.
    /// </summary>
    internal IEnumerable<BrettFeld> Felder => ((AbsoluteLayout)Page.Content).Children.OfType<BrettFeld>();

    /// <summary>
    /// Single throws if no square, or more than one, matches the given name.
    /// </summary>
    internal BrettFeld Bf(string square) => Felder.Single(bf => bf.Feld == Feld.Create(square));

    /// <summary>
    /// The piece letter is taken from the last Label of the square, while the tests read the level
    /// text and colour from the first.
    /// </summary>
    internal string Glyph(string square) => Bf(square).Children.OfType<Label>().Last().Text;

    /// <summary>
    /// The first screen line is the top bar, a Label whose text and bounds the tests match in full
    /// or in part.
    /// </summary>
    internal string Header => Host.ScreenLines()[0];

    /// <summary>
    /// Taps the square's centre as the board shows it.
    /// </summary>
    internal void Tap(params string[] squares)
    {
        foreach (var s in squares)
        {
            var f = Feld.Create(s);
            // When Black is at the bottom the board is drawn flipped, so the square is inverted
            // before its screen position is worked out.
            if (Page.PlayerAtBottom == Player.Black) f = f.GetInversion();
            // Squares are 40 units apart. With White at the bottom, A1 (file 0, rank 0) is tapped
            // at (40, 352) and H8 at (320, 72).
            Host.Tap(40 + 40 * (int)f.Linie, 72 + 40 * (7 - (int)f.Reihe));
        }
    }

    /// <summary>
    /// Taps the middle of the button with that text, as the screen shows it.
    /// </summary>
    internal void TapButton(string text)
    {
        // A screen line looks like Button "text" x,y,width,height followed by more fields, and
        // Single fails if no button, or more than one, has that text.
        var line = Host.ScreenLines().Single(l => l.StartsWith($"Button \"{text}\" "));
        // The prefix Button plus a space and a quote is 8 characters, and the closing quote and
        // space add 2, so text.Length + 10 skips to the bounds. The first space-separated field is
        // then split on commas into x, y, width and height.
        var r = line[(text.Length + 10)..].Split(' ')[0].Split(',').Select(double.Parse).ToArray();
        // For bounds 100,400,80,40 this taps (140, 420).
        Host.Tap(r[0] + r[2] / 2, r[1] + r[3] / 2);
    }

    internal int LevelState(string square) => MssSpiel.Instance.LevelInfo(Feld.Create(square)).LevelState;

    public override void Dispose()
    {
        // Quit runs before the base Dispose, so the host is shut down before the base class
        // disposes of its own state.
        Host?.Quit();
        base.Dispose();
    }
}

public class PageTests : PageTest
{
    [Fact]
    public void FirstStartShowsTheBoardAndALevelOpensItsPuzzle()
    {
        Start();
        Assert.Equal("Label \"Punkte: 0\" 0,0,360,32 -", Header);
        // Levels that are open show the text Spr in the square's first Label; only A1, B1 and C1
        // are expected to show it.
        var open = Felder.Where(bf => bf.Children.OfType<Label>().First().Text == "Spr").ToList();
        Assert.Equal(new[] { "A1", "B1", "C1" }, open.Select(bf => bf.Feld.ToString()));
        Assert.All(open, bf => Assert.True(bf.Children.OfType<Label>().First().AnimationIsRunning("BlinkSlowly")));
        Assert.All(open, bf => Assert.Equal(Colors.HotPink, bf.Children.OfType<Label>().First().BackgroundColor));
        Assert.Equal(Color.FromArgb("#E1E1E1"), Bf("D1").Children.OfType<Label>().First().BackgroundColor);

        Tap("D1");
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, MssSpiel.Instance.State);
        Tap("B1");
        Assert.Contains("Springergabel", Header);
        Assert.Equal(Player.Black, Page.PlayerAtBottom);
        Assert.Equal(Feld.Create("H8"), Felder.First().Feld);
        Assert.Equal("q", Glyph("C2"));   // the opponent's move b1c2 is played and marked
        Assert.Equal(" ", Glyph("B1"));
        Assert.NotEqual(Bf("B1").BackgroundColor, Bf("A1").BackgroundColor);
        Assert.False(Bf("A1").Children.OfType<Label>().First().IsVisible);

        Tap("C6", "A6");    // a wrong move: the right one is c6b4
        Assert.Equal(Colors.LightSalmon, Bf("A6").BackgroundColor);
        Assert.Equal(Colors.Yellow, Bf("C6").BackgroundColor);
        Assert.Equal(Colors.Yellow, Bf("B4").BackgroundColor);
        Assert.Contains("Springergabel   -   Punkte: 0\"", Header);
        Tap("A1");
        Assert.Equal("R", Glyph("E1"));   // B1's second puzzle, after the opponent's move b1e1
    }

    [Fact]
    public void SolvingALevelGivesPointsAndOpensNewLevels()
    {
        Start();
        Tap("A2");   // closed: nothing happens
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, MssSpiel.Instance.State);
        Tap("A1", "E4", "D6");
        Assert.Equal("N", Glyph("D6"));
        Assert.Equal("l", Glyph("A6"));   // the opponent's answer b7a6
        Tap("D6", "C8");
        Assert.Matches("Springergabel   \\+15   Punkte: 15", Header);
        Tap("H1", "D4", "B5", "B5", "A7", "H1", "D5", "B6", "B6", "D7");
        Assert.Equal(MssState.AufgabeOffen, MssSpiel.Instance.State);
        Tap("H1");
        Assert.Equal(MssState.AufgabeUndLevelFertig, MssSpiel.Instance.State);
        // The first line is the header. Lines whose width and height read 0,0 are dropped, which
        // leaves the dialog's visible elements.
        var dialog = Host.ScreenLines().Skip(1).Where(l => !l.Contains(",0,0 ")).ToList();
        Assert.Equal(new[] { "Springergabel", "Level gelöst", "Bonus: 50", "Ok" }, dialog.Select(l => l.Split('"')[1]));
        Assert.EndsWith("#FFECE7FD", dialog[0]);
        TapButton("Ok");
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, MssSpiel.Instance.State);
        Assert.DoesNotContain(Host.ScreenLines(), l => l.Contains("Bonus"));
        Assert.Equal(new[] { 8, 2, 2, 2, 1 }, new[] { "A1", "A2", "B1", "C1", "D1" }.Select(LevelState));
        Assert.Matches("Punkte: 1\\d\\d\"", Header);
        Assert.Equal("Spr", Bf("A1").Children.OfType<Label>().First().Text);
        Assert.False(Bf("A1").Children.OfType<Label>().First().AnimationIsRunning("BlinkSlowly"));
        Tap("A2", "F1", "D2", "D2", "B1");   // A2, tapped while closed, now plays: the fork f1d2 wins the rook
        Assert.Matches("Springergabel   \\+\\d+   Punkte", Header);
    }

    [Fact]
    public void QuittingAndStartingAgainKeepsPointsCursorAndLevels()
    {
        Start();
        Tap("A1", "E4", "D6", "D6", "C8");
        // Stop comes before Quit, as when the phone sends the app to the background before it
        // ends. Start then builds a new host and game that must find the saved progress.
        Host.Stop();
        Host.Quit();
        Start();
        Assert.Equal("Label \"Springergabel      Punkte: 15\" 0,0,360,32 -", Header);
        Assert.Equal(MssState.AufgabeOffen, MssSpiel.Instance.State);
        Assert.Equal("W", Glyph("A7"));   // A1's second puzzle, after its opponent's move a3a7
        Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "A1", "B1", "C1", "D1" }.Select(LevelState));
    }

    [Fact]
    public void QuestionLevelShowsChoicesAndTheResultDialog()
    {
        Start();
        // Opens every level, so H1 can be tapped without solving earlier levels first.
        MssSpiel.Instance.ÖffneAlleLevel();
        Tap("H1");
        var screen = Host.ScreenLines();
        Assert.Contains("Label \"Weiß am Zug - Mit welchem Springerzug gewinnt Weiß die Dame?\" 0,397,360,", string.Join("\n", screen));
        Assert.Equal(new[] { "Sb3", "Sb7", "Sc6" }, screen.Where(l => l.StartsWith("Button")).Select(l => l.Split('"')[1]));
        TapButton("Sb7");
        Assert.Contains("+55   Punkte: 55", Header);
        Assert.Contains(Host.ScreenLines(), l => l.StartsWith("Button \"Sb7\"") && l.EndsWith("#FF90EE90"));
        Tap("A1");
        TapButton("Sc3");
        // Each button's text is joined with the last 9 characters of its line, the colour in
        // #AARRGGBB form, so both the choice and its mark are compared.
        var marks = Host.ScreenLines().Where(l => l.StartsWith("Button")).Select(l => l.Split('"')[1] + l[^9..]).ToList();
        Assert.Equal(new[] { "Sc3#FFFFA07A", "Se3#FFECE7FD", "Sf4#FFECE7FD", "Sf6#FFFFFF00" }, marks);
        Tap("A1");
        Assert.Equal("W", Glyph("H6"));       // the third question's position
        TapButton("Sf7");
        TapButton("Sf7");                     // the next tap ends the level
        var dialog = Host.ScreenLines().Skip(1).Where(l => !l.Contains(",0,0 ")).Select(l => l.Split('"')[1]);
        Assert.Equal(new[] { "Gabel", "Level nicht gelöst", "Bonus: 0", "Ok" }, dialog);
        Assert.Equal(16, LevelState("H1"));

        // the question's fonts: a long question takes a narrower font than a short one
        var q = new PuzzlePecker.Question(new PuzzlePecker.WelrelorPuzzleBase(
            "TR=0;C=0;TT=0;P=j-x,FRAGE:Frage?%\\\\y%\\\\i Eins%\\\\i Zwei%\\\\z%^ANTWORT:a.%^Fen:" + ChessGame.StartFen + "%^Level:1%", 0));
        // Measures fonts against the live page, so it needs Start to have run first.
        var fsc = new FontSpaceCalculator(Page);
        var shortFont = fsc.FontsForQuestion("Weiß am Zug - " + q.Text, q).QuestionFont;
        var longFont = fsc.FontsForQuestion(string.Concat(Enumerable.Repeat("Welcher Zug gewinnt hier Material? ", 12)), q).QuestionFont;
        Assert.Equal("OpenSans-Regular.ttf", shortFont.Name);
        Assert.True(longFont.TotalWidthFaktor < shortFont.TotalWidthFaktor);
        // nothing fits: the space is credited once for the margin below its last measure (-7 to -20) and the bar's 32
        var tooLong = fsc.FontsForQuestion(string.Concat(Enumerable.Repeat("Welcher Zug gewinnt hier Material? ", 40)), q);
        Assert.Equal((-20, 0, fsc.YSpaceForQuestionAndChoicesDiu + 13 + 32), (tooLong.TopMargin, tooLong.TopBarHeightRequest, tooLong.YSpaceAvailable));

        // a dialog that is not to be shown again completes at once
        var shown = new InfoDlg(new AbsoluteLayout(), new AbsoluteLayout(), Page, "x", new BoardStyle(), _ => false, (_, _) => { }, true, true).Show();
        Assert.True(shown.IsCompleted);
    }
}

/// <summary>
/// The first style, whose level board also starts games against engine personalities.
/// </summary>
public class EngineGamePageTests : PageTest
{
    /// <summary>
    /// The private static field behind AppStyle.Current, read and written through reflection.
    /// </summary>
    static readonly FieldInfo current = typeof(AppStyle).GetField(nameof(AppStyle.Current), BindingFlags.NonPublic | BindingFlags.Static);
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the style in use before
    /// the constructor replaces it.
    /// </summary>
    readonly object shipped = current.GetValue(null);

    public EngineGamePageTests()
    {
        // Takes element 0 of the private static Styles array and makes it the current style.
        current.SetValue(null, ((AppStyle[])typeof(AppStyle).GetField("Styles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[0]);
        // A new database instance, so the stored-game checks see only the game played in this
        // test.
        MyDb.Instance = (MyDb)Activator.CreateInstance(typeof(MyDb), true);
    }

    public override void Dispose()
    {
        // The host is quit before the earlier style is restored.
        base.Dispose();
        current.SetValue(null, shipped);
    }

    /// <summary>
    /// Reads the page's private engineGame field, which holds the game after Partie spielen is
    /// tapped.
    /// </summary>
    MssEngineGame Game => (MssEngineGame)typeof(MainPage).GetField("engineGame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page);

    [Fact]
    public void AGameTakesLegalMovesAndTheEngineAnswers()
    {
        Start();
        TapButton("Partie spielen");
        Assert.Equal(MssState.EngineGameOn, MssSpiel.Instance.State);
        var game = Game;
        Assert.Matches($"Label \"{game.Pers.Name}   \\(\\d+\\)   0[45]:\\d\\d - 05:03\"", Header);
        Assert.InRange(game.Pers.OuterElo, 1400, 1600);

        Tap("E2", "E5");                      // not a legal move: refused
        Assert.Empty(game.Board.Moves);
        Tap("E2", "E4");
        Assert.Equal(2, game.Board.Moves.Count);
        var answer = game.Board.Moves[1];
        Assert.Equal(Player.Black, answer.Player);
        Assert.NotEqual(Bf("A3").BackgroundColor, Bf(answer.Destination.ToString()).BackgroundColor);
        Assert.Equal(Player.White, game.ChessWatch.WhoseTurn);
        Assert.Matches("05:0\\d - 0[45]:\\d\\d", Header);

        Host.Stop();
        Assert.True(game.ChessWatch.IsPaused);
        Host.Resume();
        Assert.False(game.ChessWatch.IsPaused);
    }

    [Fact]
    public async Task AGameEndingInMateIsStoredAndItsResultShown()
    {
        Start();
        TapButton("Partie spielen");
        var board = Game.Board;
        // These two moves are made on the board directly, so the tapped g2g4 becomes White's third
        // move. The stored move list confirms this order.
        board.MakeMove(ChessUtilities.MoveFromUci("f2f3", Player.White), true);
        board.MakeMove(ChessUtilities.MoveFromUci("e7e5", Player.Black), true);
        Tap("G2", "G4");                      // the engine mates with d8h4
        Assert.Equal(GameState.WhiteCheckmated, board.GameState);
        var dialog = Host.ScreenLines().Where(l => l.Contains("#FFECE7FD") || l.StartsWith("Button \"Ok\"")).Select(l => l.Split('"')[1]).ToList();
        Assert.Equal(new[] { "Verloren", "0-1", "Ok" }, dialog.Skip(1));

        // Assert.Single passes only if exactly one game was stored for human, which the new
        // database from the constructor makes possible.
        var stored = Assert.Single(await MyDb.Instance.GetGameDatasAsync("human"));
        Assert.Equal((GameState.WhiteCheckmated, DbGameData.RfhLoss, Zeitkontrolle.ZkTyp.Blitz), (stored.State, stored.ResultForHuman, stored.ZkTyp));
        Assert.Equal("f2f3 e7e5 g2g4 d8h4", Assert.Single(await MyDb.Instance.GetGameMovesAsync(new[] { stored.Id })).Moves);

        TapButton("Ok");
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, MssSpiel.Instance.State);
        Assert.Contains(Host.ScreenLines(), l => l.StartsWith("Button \"Partie spielen\""));
        Tap("A1");                            // the first style's board 1 is packaged: its level opens
        Assert.Equal(MssState.AufgabeOffen, MssSpiel.Instance.State);
    }
}
