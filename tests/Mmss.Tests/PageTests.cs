using ChessBasis;
using ChessKnocker;
using Example;
using MauiApp1;

namespace Mmss.Tests;

/// <summary>
/// The app as the phone runs it: MauiProgram, App, window and shell, touched through the host.
/// </summary>
public class PageTests : AppDataTest
{
    internal PhoneHost Host;

    internal MainPage Page => (MainPage)Host.Page;

    /// <summary>
    /// A new start of the app (a new process: a new game instance).
    /// </summary>
    internal void Start()
    {
        MssSpiel.Instance = (MssSpiel)Activator.CreateInstance(typeof(MssSpiel), true);
        Host = new PhoneHost();
        Host.Start();
    }

    internal IEnumerable<BrettFeld> Felder => ((AbsoluteLayout)Page.Content).Children.OfType<BrettFeld>();

    internal BrettFeld Bf(string square) => Felder.Single(bf => bf.Feld == Feld.Create(square));

    internal string Glyph(string square) => Bf(square).Children.OfType<Label>().Last().Text;

    internal string Header => Host.ScreenLines()[0];

    /// <summary>
    /// Taps the square's centre as the board shows it.
    /// </summary>
    internal void Tap(params string[] squares)
    {
        foreach (var s in squares)
        {
            var f = Feld.Create(s);
            if (Page.PlayerAtBottom == Player.Black) f = f.GetInversion();
            Host.Tap(40 + 40 * (int)f.Linie, 80 + 40 * (7 - (int)f.Reihe));
        }
    }

    internal int LevelState(string square) => MssSpiel.Instance.LevelInfo(Feld.Create(square)).LevelState;

    public override void Dispose()
    {
        Host?.Quit();
        base.Dispose();
    }

    [Fact]
    public void FirstStartShowsTheBoardAndALevelOpensItsPuzzle()
    {
        Start();
        Assert.Equal("Label \"Punkte: 0\" 0,0,360,40 -", Header);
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
        Tap("A1", "E4", "D6");
        Assert.Equal("N", Glyph("D6"));
        Assert.Equal("l", Glyph("A6"));   // the opponent's answer b7a6
        Tap("D6", "C8");
        Assert.Matches("Springergabel   \\+15   Punkte: 15", Header);
        Tap("H1", "D4", "B5", "B5", "A7", "H1", "D5", "B6", "B6", "D7");
        Assert.Equal(MssState.AufgabeOffen, MssSpiel.Instance.State);
        Tap("H1");
        Assert.Equal(MssState.LevelbrettWarteAufAuswahl, MssSpiel.Instance.State);
        Assert.Equal(new[] { 8, 2, 2, 2, 1 }, new[] { "A1", "A2", "B1", "C1", "D1" }.Select(LevelState));
        Assert.Matches("Punkte: 1\\d\\d\"", Header);
        Assert.Equal("Spr", Bf("A1").Children.OfType<Label>().First().Text);
        Assert.False(Bf("A1").Children.OfType<Label>().First().AnimationIsRunning("BlinkSlowly"));
    }

    [Fact]
    public void QuittingAndStartingAgainKeepsPointsCursorAndLevels()
    {
        Start();
        Tap("A1", "E4", "D6", "D6", "C8");
        Host.Stop();
        Host.Quit();
        Start();
        Assert.Equal("Label \"Springergabel      Punkte: 15\" 0,0,360,40 -", Header);
        Assert.Equal(MssState.AufgabeOffen, MssSpiel.Instance.State);
        Assert.Equal("W", Glyph("A7"));   // A1's second puzzle, after its opponent's move a3a7
        Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "A1", "B1", "C1", "D1" }.Select(LevelState));
    }
}
