using WelmeTor;
using ChessBasis;
using ChessKnocker;
using PuzzlePecker;

namespace MauiApp1;

/// <summary>
/// The app's page: a header, the board of 64 squares with the last-move arrow over it. It shows the
/// level board and the puzzles; the game flow (MssSpiel) drives it through IMssGrafik, and every tap
/// on the board goes to OnFeld.
/// </summary>
public class MainPage : ContentPage, IMssGrafik {
    private const string iniSection = "Spielstand";
    private const string blinkName = "BlinkSlowly";
    private static readonly Li<View> blinking = new();
    private readonly AbsoluteLayout layout = new();
    private readonly Label header = new() { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
    private readonly BrettFeld[] felder = new BrettFeld[64];
    private readonly GraphicsView graphicsView = new() { BackgroundColor = Colors.Transparent };
    private readonly LastMovePfeilDrawable pfeil;
    private readonly BoardStyle boardStyle = new();
    private readonly IniFile ini = new(Path.Combine(FileSystem.AppDataDirectory, "mss.ini"));
    private double feldSize = 40;

    private ChessGame game;
    private LichessPuzzle puzzle;
    private PuzzleBase puba;
    private int whichExercise, nextMove;
    private Feld? selected;
    private bool exerciseDone;
    private Move lastMove;
    private string headerNote = "";

    public MainPage() {
        Instance = this;
        BackgroundColor = Colors.White;
        Content = layout;
        layout.Add(header);
        for (int i = 0; i < 64; i++) {
            BrettFeld bf = null;
            bf = new BrettFeld((s, e) => OnFeld(bf.Feld), i % 8, i / 8, feldSize, feldSize, 0, new AlveBex.ChessMeridaAdapter(), () => boardStyle);
            felder[i] = bf;
            layout.Add(bf);
        }
        layout.Add(graphicsView);
        pfeil = new LastMovePfeilDrawable(this, MssSpiel.Instance, graphicsView, OnFeld, () => lastMove);
        LevelProvider = new MssLevelProvider(this);
        PlaceViews();
        MssSpiel.Instance.Starte(this);
    }

    public static MainPage Instance { get; private set; }
    public MssLevelProvider LevelProvider { get; }
    public Player PlayerAtBottom { get; private set; }
    public BlindTyp CurrBlindTyp => BlindTyp.None;
    public double RandSizeByFeldSize => 0.5;
    public double FeldSize => feldSize;
    public double GBrettWidth => feldSize * (8 + 2 * RandSizeByFeldSize);
    public double FullWidth => GBrettWidth;
    private double HeaderHeight => feldSize;
    public int YPositionOfQuestionStartDiu => (int)(HeaderHeight + GBrettWidth);
    public int YSpaceSafetyDiu => 8;
    public double ReallyAvailableScreenWidthDiu => Width > 0 ? Width : GBrettWidth;
    public double ReallyAvailableScreenHeightDiu => Height > 0 ? Height : 640;

    public AnimationStyle AnimationStyle {
        get {
            var name = ini.ReadValue("Einstellungen", "AnimationStyle", "mittel");
            return AnimationStyle.Styles.FirstOrDefault(s => s.Name == name) ?? AnimationStyle.Styles.First(s => s.Name == "mittel");
        }
    }

    public static string Reso(string key) => Strings.Get("DE", key);

    public static double GetRealHeightForApp() => Instance?.Window?.Height ?? 0;

    /// <summary>
    /// Fades the view in and out, again and again, one period taking millisecs.
    /// </summary>
    public static void BlinkSlowly(View view, uint millisecs) {
        blinking.Add(view);
        var fade = new Animation { { 0, 0.5, new Animation(v => view.Opacity = v, 1, 0.3) }, { 0.5, 1, new Animation(v => view.Opacity = v, 0.3, 1) } };
        view.Animate(blinkName, fade, length: millisecs, repeat: () => true);
    }

    private static void StopBlinking() {
        foreach (var v in blinking) {
            v.AbortAnimation(blinkName);
            v.Opacity = 1;
        }
        blinking.Clear();
    }

    protected override void OnSizeAllocated(double width, double height) {
        base.OnSizeAllocated(width, height);
        if (width > 0 && width / (8 + 2 * RandSizeByFeldSize) != feldSize) {
            feldSize = width / (8 + 2 * RandSizeByFeldSize);
            PlaceViews();
        }
    }

    private void PlaceViews() {
        AbsoluteLayout.SetLayoutBounds(header, new Rect(0, 0, GBrettWidth, HeaderHeight));
        for (int i = 0; i < 64; i++) {
            felder[i].FeldSizeChanged(feldSize, feldSize, 0);
            AbsoluteLayout.SetLayoutBounds(felder[i], new Rect((RandSizeByFeldSize + i % 8) * feldSize, HeaderHeight + (RandSizeByFeldSize + 7 - i / 8) * feldSize, feldSize, feldSize));
        }
        AbsoluteLayout.SetLayoutBounds(graphicsView, new Rect(0, HeaderHeight, GBrettWidth, GBrettWidth));
        pfeil.BoardEdgeStyleChanged();
    }

    private BrettFeld Bf(Feld f) => felder.First(bf => bf.Feld == f);

    /// <summary>
    /// Turns the board by swapping the squares' tags with those of the opposite squares.
    /// </summary>
    private void SetPlayerAtBottom(Player player) {
        if (player == PlayerAtBottom) return;
        for (int i = 0; i < 32; i++) BrettFeld.SwapFeldTags(felder[i], felder[63 - i]);
        PlayerAtBottom = player;
    }

    public void Assert(bool condition, string message) {
        if (!condition) ExLogger.Instance.LogError("Assert: " + message);
    }

    public Diss LiesSpielStand() => ini.ReadSectionAsDiss(iniSection);

    public void SchreibeSpielStand(Li<string> lines) => ini.WriteLines(iniSection, lines);

    public void StarteSpiel() => UpdateScreen();

    public void StateChanged() => UpdateScreen();

    private void UpdateScreen() {
        var spiel = MssSpiel.Instance;
        var points = $"{Reso("Points")}: {spiel.Punkte}";
        header.Text = spiel.State == MssState.AufgabeOffen ? $"{spiel.CurrentLevel?.Name}   {headerNote}   {points}" : points;
    }

    public void ZeigeLevelBrett() {
        StopBlinking();
        SetPlayerAtBottom(Player.White);
        lastMove = null;
        graphicsView.Invalidate();
        foreach (var bf in felder) bf.SetLevelBrettSquareColor(MssSpiel.Instance.LevelInfo(bf.Feld));
        UpdateScreen();
    }

    /// <summary>
    /// Shows the level's next puzzle, the first not yet tried; a lichess puzzle starts with the
    /// opponent's move.
    /// </summary>
    public void SpieleLevel(IMssLevel level) {
        StopBlinking();
        whichExercise = level.PuzzleSet.Puzzles.FindIndex(p => p.Tries == 0 && !p.IsInvalid);
        if (whichExercise < 0) {
            EndLevel(level);
            return;
        }
        puba = level.PuzzleSet.Puzzles[whichExercise];
        puzzle = puba is WelrelorPuzzleBase w ? new WelrelorPuzzle(w) : new LichessPuzzle(puba);
        game = ChessGame.ChessGameFromFen(puzzle.Fen);
        nextMove = 0;
        lastMove = null;
        selected = null;
        exerciseDone = false;
        headerNote = "";
        if (puzzle.PuzzleType == PuzzleType.LichessPuzzle) PlayPuzzleMove();
        SetPlayerAtBottom(game.WhoseTurn);
        ShowPosition();
        MssSpiel.Instance.ExerciseIsStarting();
    }

    private void PlayPuzzleMove() {
        lastMove = puzzle.Moves[nextMove++];
        game.MakeMove(lastMove, true);
    }

    private void ShowPosition() {
        foreach (var bf in felder) {
            bf.SetPiece(game[bf.Feld]);
            bf.SetPieceUnselected();
        }
        if (lastMove != null) {
            Bf(lastMove.Source).SetSquareLastMoveFrom();
            Bf(lastMove.Destination).SetSquareLastMoveTo();
        }
        graphicsView.Invalidate();
        UpdateScreen();
    }

    /// <summary>
    /// A tap on a board square: on the level board it selects the level, in a puzzle it selects a
    /// piece or makes a move, and after the puzzle's end it goes on to the next.
    /// </summary>
    private void OnFeld(Feld f) {
        if (f.Linie < Linie.A || f.Linie > Linie.H || f.Reihe < Reihe.First || f.Reihe > Reihe.Eighth) return;
        var spiel = MssSpiel.Instance;
        if (spiel.State == MssState.LevelbrettWarteAufAuswahl) {
            spiel.SelectLevel(f);
        } else if (spiel.State == MssState.AufgabeOffen && game != null) {
            if (exerciseDone) NextExercise();
            else OnPuzzleFeld(f);
        }
    }

    private void OnPuzzleFeld(Feld f) {
        if (game[f]?.Owner == game.WhoseTurn) {
            if (selected is Feld old) Bf(old).SetPieceUnselected();
            selected = f;
            Bf(f).SetPieceSelected(SelType.Good);
            return;
        }
        if (selected is not Feld from) return;
        selected = null;
        var expected = puzzle.Moves[nextMove];
        if (from == expected.Source && f == expected.Destination) {
            PlayPuzzleMove();
            if (nextMove < puzzle.Moves.Count) PlayPuzzleMove();
            ShowPosition();
            if (nextMove >= puzzle.Moves.Count) EndExercise(true);
        } else {
            ShowPosition();
            Bf(f).SetPieceSelected(SelType.Bad);
            Bf(expected.Source).SetSquareHelp();
            Bf(expected.Destination).SetSquareHelp();
            EndExercise(false);
        }
    }

    private void EndExercise(bool isSuccess) {
        exerciseDone = true;
        puba.Tries++;
        if (isSuccess) puba.Correct++;
        var punkte = MssSpiel.Instance.EndExercise(isSuccess, whichExercise);
        headerNote = isSuccess ? $"+{punkte.Sum}" : "-";
        UpdateScreen();
    }

    private void NextExercise() {
        var level = MssSpiel.Instance.CurrentLevel;
        if (level.PuzzleSet.Puzzles.Any(p => p.Tries == 0 && !p.IsInvalid)) SpieleLevel(level);
        else EndLevel(level);
    }

    /// <summary>
    /// Ends the level, solved when each of its puzzles was solved, and shows the level board.
    /// </summary>
    private void EndLevel(IMssLevel level) {
        game = null;
        MssSpiel.Instance.EndLevel(level.PuzzleSet.Puzzles.All(p => p.IsInvalid || p.Correct > 0));
        MssSpiel.Instance.State = MssState.LevelbrettWarteAufAuswahl;
        MssSpiel.Instance.Run();
    }

    public void evtStopped(object sender, EventArgs e) => MssSpiel.Instance.Brett?.WriteCurrentLevel();

    public void evtResumed(object sender, EventArgs e) {
        if (game == null) ZeigeLevelBrett();
        else ShowPosition();
    }

    public void evtDestroying(object sender, EventArgs e) {
        StopBlinking();
        graphicsView.AbortAnimation("FadeTo");
    }
}
