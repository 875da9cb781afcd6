/*
 * Connects the board on screen with the game flow. MssSpiel calls in through IMssGrafik to show
 * the level board or a level. The page runs each puzzle itself, tracking the game, the puzzle and
 * the next expected move, and reports the end of each exercise and level back through MssSpiel.
 * Taps on squares and on choice buttons are routed by MssSpiel.State. Layout is absolute and is
 * recomputed from feldSize. Engine games run on a one-second clock and end with a database save
 * and a dialog whose Ok goes back to the level board.
 */
using WelmeTor;
using ChessBasis;
using ChessKnocker;
using PuzzlePecker;

namespace MauiApp1;

/// <summary>
/// The app's page: a header, the board of 64 squares with the last-move arrow over it, under it a
/// question and its choices, and a container for dialogs. It shows the level board and the puzzles,
/// and in a style with HasPlayBot the games against engine personalities;
/// the game flow (MssSpiel) drives it through IMssGrafik, and every tap on the board goes to OnFeld.
/// </summary>
public class MainPage : ContentPage, IMssGrafik, IEngineGameGrafik {
    private const string iniSection = "Spielstand";
    private const string blinkName = "BlinkSlowly";
    private const double defaultTopBarHeight = 32;
    /// <summary>
    /// Static, so StopBlinking can stop every view that BlinkSlowly started. The list is cleared
    /// after each stop.
    /// </summary>
    private static readonly Li<View> blinking = new();
    private readonly AbsoluteLayout layout = new();
    private readonly Label header = new() { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
    /// <summary>
    /// Index i is created as file i % 8 and rank i / 8. After SetPlayerAtBottom swaps tags, an
    /// index is only a screen slot, so lookups by square go through Bf.
    /// </summary>
    private readonly BrettFeld[] felder = new BrettFeld[64];
    private readonly GraphicsView graphicsView = new() { BackgroundColor = Colors.Transparent };
    private readonly LastMovePfeilDrawable pfeil;
    private readonly Label questionLabel = new() { LineBreakMode = LineBreakMode.WordWrap };
    /// <summary>
    /// Laid out two per row, so a question can show at most six choices.
    /// </summary>
    private readonly Button[] choiceButtons = new Button[6];
    private readonly AbsoluteLayout dialogContainer = new() { IsVisible = false };
    private FontSpaceCalculator fontSpaceCalculator;
    /// <summary>
    /// Raised by ShowQuestion to the height that FontSpaceCalculator asks for. Reset to the default
    /// at the start and end of each level.
    /// </summary>
    private double topBarHeight = defaultTopBarHeight;
    private readonly Button playButton;
    private readonly IDispatcherTimer clockTimer;
    private MssEngineGame engineGame;
    /// <summary>
    /// True while the engine's answer is awaited. Taps are ignored during that time.
    /// </summary>
    private bool engineThinking;
    private readonly BoardStyle boardStyle = new();
    private readonly IniFile ini = new(Path.Combine(FileSystem.AppDataDirectory, "mss.ini"));
    /// <summary>
    /// Used until OnSizeAllocated computes the size from the page width.
    /// </summary>
    private double feldSize = 40;

    private ChessGame game;
    private LichessPuzzle puzzle;
    private PuzzleBase puba;
    /// <summary>
    /// whichExercise indexes the level's puzzle list. nextMove indexes puzzle.Moves and points at
    /// the next move to play or to expect.
    /// </summary>
    private int whichExercise, nextMove;
    /// <summary>
    /// The square of the piece chosen as a move's source, or null.
    /// </summary>
    private Feld? selected;
    /// <summary>
    /// Once set, the next tap or choice moves on to the next exercise instead of being judged.
    /// </summary>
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
            // bf is declared first so the lambda captures the variable and reads bf.Feld at tap
            // time. That value follows tag swaps when the board turns.
            bf = new BrettFeld((s, e) => OnFeld(bf.Feld), i % 8, i / 8, feldSize, feldSize, 0, new AlveBex.ChessMeridaAdapter(), () => boardStyle);
            felder[i] = bf;
            layout.Add(bf);
        }
        layout.Add(graphicsView);
        layout.Add(questionLabel);
        for (int i = 0; i < choiceButtons.Length; i++) {
            // A local copy, so each handler keeps its own index instead of the shared loop
            // variable.
            int choice = i;
            choiceButtons[i] = new Button { TextColor = Colors.Black, BackgroundColor = boardStyle.DialogBackgroundColor, LineBreakMode = LineBreakMode.WordWrap };
            choiceButtons[i].Clicked += (s, e) => OnChoice(choice);
            layout.Add(choiceButtons[i]);
        }
        // The button exists only in HasPlayBot styles. Later code checks playButton for null.
        if (AppStyle.Current.HasPlayBot) {
            playButton = new Button { Text = Reso("Play a game"), TextColor = Colors.White, BackgroundColor = boardStyle.DialogEdgeColor };
            playButton.Clicked += (s, e) => StartEngineGame();
            layout.Add(playButton);
        }
        layout.Add(dialogContainer);
        clockTimer = Dispatcher.CreateTimer();
        clockTimer.Interval = TimeSpan.FromSeconds(1);
        clockTimer.Tick += (s, e) => OnClockTick();
        // First throws if no style is named "mittel".
        AnimationStyle = AnimationStyle.Styles.First(s => s.Name == "mittel");
        pfeil = new LastMovePfeilDrawable(this, MssSpiel.Instance, graphicsView, OnFeld, () => lastMove);
        LevelProvider = new MssLevelProvider(this);
        PlaceViews();
        // Runs last, once the views, the arrow and the level provider exist.
        MssSpiel.Instance.Starte(this);
    }

    public static MainPage Instance { get; private set; }
    public MssLevelProvider LevelProvider { get; }
    public Player PlayerAtBottom { get; private set; }
    public BlindTyp CurrBlindTyp => engineGame?.BlindTyp ?? BlindTyp.None;
    public double RandSizeByFeldSize => 0.5;
    public double FeldSize => feldSize;
    /// <summary>
    /// The board plus a half-square margin on each side is 9 squares wide. Example: 360 for
    /// feldSize 40.
    /// </summary>
    public double GBrettWidth => feldSize * (8 + 2 * RandSizeByFeldSize);
    public double FullWidth => GBrettWidth;
    private double HeaderHeight => topBarHeight;
    public int YPositionOfQuestionStartDiu => (int)(defaultTopBarHeight + GBrettWidth);
    public int YSpaceSafetyDiu => 8;
    public double ReallyAvailableScreenWidthDiu => Width > 0 ? Width : GBrettWidth;
    public double ReallyAvailableScreenHeightDiu => Height > 0 ? Height : 640;

    /// <summary>
    /// The "mittel" style: the arrow reads it at every drawing.
    /// </summary>
    public AnimationStyle AnimationStyle { get; }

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
        // The board fills the page width, so feldSize = width / 9. Example: 360 gives 40. Layout
        // is redone only when the size actually changes.
        if (width > 0 && width / (8 + 2 * RandSizeByFeldSize) != feldSize) {
            feldSize = width / (8 + 2 * RandSizeByFeldSize);
            PlaceViews();
        }
    }

    private void PlaceViews() {
        AbsoluteLayout.SetLayoutBounds(header, new Rect(0, 0, GBrettWidth, HeaderHeight));
        for (int i = 0; i < 64; i++) {
            felder[i].FeldSizeChanged(feldSize, feldSize, 0);
            // Ranks grow upward: i / 8 = 0 is drawn in the bottom row. Example: i = 0 lands at x =
            // 0.5 feldSize, y = header + 7.5 feldSize.
            AbsoluteLayout.SetLayoutBounds(felder[i], new Rect((RandSizeByFeldSize + i % 8) * feldSize, HeaderHeight + (RandSizeByFeldSize + 7 - i / 8) * feldSize, feldSize, feldSize));
        }
        AbsoluteLayout.SetLayoutBounds(graphicsView, new Rect(0, HeaderHeight, GBrettWidth, GBrettWidth));
        if (playButton != null) AbsoluteLayout.SetLayoutBounds(playButton, new Rect(feldSize, HeaderHeight + GBrettWidth + feldSize / 2, GBrettWidth - 2 * feldSize, feldSize));
        pfeil.BoardEdgeStyleChanged();
    }

    /// <summary>
    /// Searches by each tag's square, so it works whichever way the board is turned.
    /// </summary>
    private BrettFeld Bf(Feld f) => felder.First(bf => bf.Feld == f);

    /// <summary>
    /// Turns the board by swapping the squares' tags with those of the opposite squares.
    /// </summary>
    private void SetPlayerAtBottom(Player player) {
        // The early return makes a repeated call harmless rather than turning the board back.
        if (player == PlayerAtBottom) return;
        // Swapping i with 63 - i turns the board by 180 degrees: a1 with h8, b1 with g8.
        // Thirty-two swaps cover all 64 squares once.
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
        // During a puzzle: level name, the note on the last exercise, and points. During an engine
        // game: game header and clock. Otherwise: points only.
        header.Text = spiel.State == MssState.AufgabeOffen ? $"{spiel.CurrentLevel?.Name}   {headerNote}   {points}"
            : spiel.State == MssState.EngineGameOn && engineGame != null ? $"{engineGame.HeaderText}   {engineGame.ChessWatch}" : points;
        if (playButton != null) playButton.IsVisible = spiel.State == MssState.LevelbrettWarteAufAuswahl;
        bool question = spiel.State == MssState.AufgabeOffen && puzzle?.Question != null;
        questionLabel.IsVisible = question;
        // A button without text, when a question has fewer than six choices, stays hidden.
        foreach (var b in choiceButtons) b.IsVisible = question && b.Text != null;
    }

    public void ZeigeLevelBrett() {
        StopBlinking();
        SetPlayerAtBottom(Player.White);
        lastMove = null;
        graphicsView.Invalidate();
        // Each square is coloured by the state of the level at that square on the current board.
        foreach (var bf in felder) bf.SetLevelBrettSquareColor(MssSpiel.Instance.LevelInfo(bf.Feld));
        UpdateScreen();
    }

    /// <summary>
    /// Shows the level's next puzzle, the first not yet tried; a lichess puzzle starts with the
    /// opponent's move.
    /// </summary>
    public void SpieleLevel(IMssLevel level) {
        StopBlinking();
        topBarHeight = defaultTopBarHeight;
        // Finds the first valid puzzle not yet tried. -1 means every puzzle has been tried, which
        // ends the level.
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
        // The opponent's move is played before the board is turned, so the side at the bottom is
        // the solver's.
        if (puzzle.PuzzleType == PuzzleType.LichessPuzzle) PlayPuzzleMove();
        SetPlayerAtBottom(game.WhoseTurn);
        ShowQuestion();
        ShowPosition();
        MssSpiel.Instance.ExerciseIsStarting();
    }

    /// <summary>
    /// Lays out the puzzle's question and its choices, two on a row, with the fonts and heights
    /// that the FontSpaceCalculator gives.
    /// </summary>
    private void ShowQuestion() {
        var q = puzzle.Question;
        if (q != null) {
            questionLabel.Text = Reso(game.WhoseTurn == Player.White ? "White to move" : "Black to move") + " - " + q.Text;
            fontSpaceCalculator ??= new FontSpaceCalculator(this);
            var fsd = fontSpaceCalculator.FontsForQuestion(questionLabel.Text, q);
            topBarHeight = fsd.TopBarHeightRequest;
            questionLabel.FontSize = fsd.QuestionFont.FontSize;
            questionLabel.FontFamily = fsd.QuestionFont.Name;
            int rows = fsd.YSpaceChoicesPerLine.Sum();
            // The label gets the needed space minus the choice rows, the safety margin and the top
            // margin, but never less than one square. Example: 200 - 80 - 8 - 10 = 102.
            double y = topBarHeight + GBrettWidth + fsd.TopMargin, qHeight = Math.Max(feldSize, fsd.YSpaceNeeded - rows - YSpaceSafetyDiu - fsd.TopMargin);
            AbsoluteLayout.SetLayoutBounds(questionLabel, new Rect(0, y, ReallyAvailableScreenWidthDiu, qHeight));
            y += qHeight;
            for (int i = 0; i < choiceButtons.Length; i++) {
                var b = choiceButtons[i];
                b.Text = q.Choices?.ElementAtOrDefault(i);
                b.FontSize = fsd.ChoicesFont.FontSize;
                b.FontFamily = fsd.ChoicesFont.Name;
                b.BackgroundColor = boardStyle.DialogBackgroundColor;
                // Row i / 2 gets its height, 0 when the calculator gives fewer rows. Even i goes
                // in the left half, odd i in the right half, and then y moves down.
                double h = fsd.YSpaceChoicesPerLine.ElementAtOrDefault(i / 2);
                AbsoluteLayout.SetLayoutBounds(b, new Rect(i % 2 * ReallyAvailableScreenWidthDiu / 2, y, ReallyAvailableScreenWidthDiu / 2, h));
                if (i % 2 == 1) y += h;
            }
        }
        // Runs even without a question, so the views follow any reset of the header height.
        PlaceViews();
    }

    /// <summary>
    /// The right choice solves the exercise; another fails it and the right one is marked.
    /// </summary>
    private void OnChoice(int i) {
        // Choices only count while a puzzle is open.
        if (MssSpiel.Instance.State != MssState.AufgabeOffen || game == null) return;
        if (exerciseDone) {
            NextExercise();
            return;
        }
        // The answer is judged by comparing texts, since button i shows Choices[i].
        bool isSuccess = choiceButtons[i].Text == puzzle.Question.CorrectQuestion;
        choiceButtons[i].BackgroundColor = isSuccess ? Colors.LightGreen : Colors.LightSalmon;
        if (!isSuccess) choiceButtons[puzzle.Question.Choices.IndexOf(puzzle.Question.CorrectQuestion)].BackgroundColor = Colors.Yellow;
        EndExercise(isSuccess);
    }

    private void PlayPuzzleMove() {
        // Plays Moves[nextMove] and then points at the following move.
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
        // On check or mate, the king of the side to move is marked.
        if (game.GameState is GameState.WhiteInCheck or GameState.BlackInCheck or GameState.WhiteCheckmated or GameState.BlackCheckmated)
            felder.First(bf => game[bf.Feld] is King k && k.Owner == game.WhoseTurn).SetSquareInCheck();
        graphicsView.Invalidate();
        UpdateScreen();
    }

    /// <summary>
    /// A tap on a board square: on the level board it selects the level, in a puzzle it selects a
    /// piece or makes a move, and after the puzzle's end it goes on to the next.
    /// </summary>
    private void OnFeld(Feld f) {
        // Squares off the board, such as rank -1, are ignored.
        if (f.Linie < Linie.A || f.Linie > Linie.H || f.Reihe < Reihe.First || f.Reihe > Reihe.Eighth) return;
        var spiel = MssSpiel.Instance;
        if (spiel.State == MssState.LevelbrettWarteAufAuswahl) {
            spiel.SelectLevel(f);
        } else if (spiel.State == MssState.AufgabeOffen && game != null) {
            // A choice question is answered only with the buttons, so board taps do nothing until
            // the exercise ends.
            if (exerciseDone) NextExercise();
            else if (puzzle.Question?.Choices == null) OnPuzzleFeld(f);
        } else if (spiel.State == MssState.EngineGameOn && engineGame != null) {
            OnEngineGameFeld(f);
        }
    }

    /// <summary>
    /// Compares the tapped move with puzzle.Moves[nextMove] and does not ask the game whether other
    /// moves are legal.
    /// </summary>
    private void OnPuzzleFeld(Feld f) {
        if (!SelectOrGetFrom(f, out var from)) return;
        var expected = puzzle.Moves[nextMove];
        // A correct move plays the user's move and, if the line goes on, the reply, so nextMove
        // again points at a move by the user. Example: after the setup move, nextMove 1 → 3.
        if (from == expected.Source && f == expected.Destination) {
            PlayPuzzleMove();
            if (nextMove < puzzle.Moves.Count) PlayPuzzleMove();
            ShowPosition();
            // The exercise is solved once no moves are left.
            if (nextMove >= puzzle.Moves.Count) EndExercise(true);
        } else {
            // Any wrong move ends the exercise at once. The tapped square is marked bad and the
            // expected move's squares are marked as help.
            ShowPosition();
            Bf(f).SetPieceSelected(SelType.Bad);
            Bf(expected.Source).SetSquareHelp();
            Bf(expected.Destination).SetSquareHelp();
            EndExercise(false);
        }
    }

    /// <summary>
    /// A tap on a piece of the side to move selects it; a tap elsewhere gives the selected square
    /// (true) as the source of a move.
    /// </summary>
    private bool SelectOrGetFrom(Feld f, out Feld from) {
        // from has meaning only when the method returns true.
        from = selected ?? default;
        // Tapping another piece of the side to move switches the selection and returns false.
        if (game[f]?.Owner == game.WhoseTurn) {
            if (selected is Feld old) Bf(old).SetPieceUnselected();
            selected = f;
            Bf(f).SetPieceSelected(SelType.Good);
            return false;
        }
        // The selection is cleared in every case, so each move needs a fresh selection.
        bool hasFrom = selected != null;
        selected = null;
        return hasFrom;
    }

    /// <summary>
    /// Starts a game of the human, as White, against the personality nearest the human's rating.
    /// </summary>
    private void StartEngineGame() {
        Personality.CreatePlayers("DE");
        var human = new HumanPersonality(new RatingSet("", BlindTyp.None));
        // First throws if no time control has the button text "5 + 3".
        var zk = Zeitkontrolle.Zeitkontrollen.First(z => z.ToButtonStr == "5 + 3");
        // The personality whose OuterElo is closest to the human's rating for that time control.
        var pers = Personality.Players.MinBy(p => Math.Abs(p.OuterElo - human.Ratings[zk.Typ].Rating));
        StopBlinking();
        engineGame = new MssEngineGame(FileSystem.AppDataDirectory, this, pers, human, zk, BlindTyp.None);
        engineGame.ChessWatch.StartClockFor(engineGame.Board.WhoseTurn);
        game = engineGame.Board;
        puzzle = null;
        lastMove = null;
        selected = null;
        SetPlayerAtBottom(engineGame.HumanColor);
        // The state is set here so taps reach OnEngineGameFeld and the header shows the clock.
        MssSpiel.Instance.State = MssState.EngineGameOn;
        ShowPosition();
        clockTimer.Start();
    }

    /// <summary>
    /// The human's move, if legal, then the engine's answer.
    /// </summary>
    private async void OnEngineGameFeld(Feld f) {
        // Ignores taps while the engine thinks, when it is not the human's turn, or while only a
        // piece is being selected.
        if (engineThinking || game.WhoseTurn != engineGame.HumanColor || !SelectOrGetFrom(f, out var from)) return;
        var move = new Move(from, f, game.WhoseTurn);
        // MakeMove's result decides legality. An illegal move leaves the position as it was and
        // only redraws.
        if (game.MakeMove(move, true)) {
            lastMove = move;
            if (!game.IsEndOfGame) {
                ShowPosition();
                engineThinking = true;
                var answer = await engineGame.BestMove();
                engineThinking = false;
                // The clock may have ended the game during the await, which clears engineGame. The
                // answer is then dropped.
                if (engineGame == null) return;
                lastMove = answer;
            }
        }
        ShowPosition();
        if (game.IsEndOfGame) await EndEngineGame();
    }

    private async void OnClockTick() {
        if (engineGame == null) return;
        if (engineGame.ChessWatch.IsAnyPlayerFlagged) {
            // The flag is given to White if White's flag fell, otherwise to Black.
            game.SetFlagFall(engineGame.ChessWatch.IsFlagged(Player.White) ? Player.White : Player.Black);
            await EndEngineGame();
        } else {
            UpdateScreen();
        }
    }

    /// <summary>
    /// Stores the ended game and shows its result.
    /// </summary>
    private async Task EndEngineGame() {
        clockTimer.Stop();
        var eg = engineGame;
        // Cleared before the await, so ticks and taps during the save no longer touch this game.
        // eg keeps its data for the record.
        engineGame = null;
        var data = new DbGameData(game, eg.ChessWatch.Zeitkontrolle, eg.WhitePers, eg.BlackPers, eg.BlindTyp);
        await MyDb.Instance.SaveGameAsync(new DbGame { Data = data, Moves = string.Join(" ", game.Moves) });
        game = null;
        // Anything other than a win or a loss is shown as a draw.
        var result = data.ResultForHuman switch { DbGameData.RfhVictory => "Won", DbGameData.RfhLoss => "Lost", _ => "Draw" };
        ShowDialog("Partie", eg.HeaderText, Reso(result), data.ResultForPgn);
    }

    private void EndExercise(bool isSuccess) {
        exerciseDone = true;
        // The try is counted on the puzzle itself, so SpieleLevel skips it from then on.
        puba.Tries++;
        if (isSuccess) puba.Correct++;
        var punkte = MssSpiel.Instance.EndExercise(isSuccess, whichExercise);
        // A success shows the points gained, for example "+5". A failure shows "-".
        headerNote = isSuccess ? $"+{punkte.Sum}" : "-";
        UpdateScreen();
    }

    private void NextExercise() => SpieleLevel(MssSpiel.Instance.CurrentLevel);

    /// <summary>
    /// Ends the level, solved when each of its puzzles was solved, and shows its result in a dialog
    /// whose Ok brings back the level board.
    /// </summary>
    private void EndLevel(IMssLevel level) {
        game = null;
        puzzle = null;
        topBarHeight = defaultTopBarHeight;
        PlaceViews();
        // Invalid puzzles do not count. Every valid puzzle needs at least one correct answer.
        bool isSuccess = level.PuzzleSet.Puzzles.All(p => p.IsInvalid || p.Correct > 0);
        int bonus = MssSpiel.Instance.EndLevel(isSuccess);
        ShowDialog("LevelEnde", level.Name, Reso(isSuccess ? "Level solved" : "Level not solved"), $"{Reso("Bonus")}: {bonus}");
    }

    /// <summary>
    /// A dialog of the given lines; its Ok brings back the level board.
    /// </summary>
    private void ShowDialog(string id, params string[] lines) {
        var dlg = new InfoDlg(layout, dialogContainer, this, id, boardStyle,
            key => ini.ReadValue("InfoDlg", key, true), (key, b) => ini.WriteValue("InfoDlg", key, b), false, true);
        var rows = new VerticalStackLayout();
        foreach (var text in lines) rows.Add(new Label { Text = text, HeightRequest = feldSize });
        dlg.SetView(rows, lines.Length);
        dlg.FuncAtClose = () => {
            // Setting the state before ZeigeLevelBrett makes the next taps select levels again.
            MssSpiel.Instance.State = MssState.LevelbrettWarteAufAuswahl;
            ZeigeLevelBrett();
        };
        dlg.Show();
    }

    public void evtStopped(object sender, EventArgs e) {
        // Saves the current level's puzzle counters whenever the app stops.
        MssSpiel.Instance.Brett?.WriteCurrentLevel();
        // The clock is paused only if it is running, so resuming does not toggle it the wrong way.
        if (engineGame?.ChessWatch.IsPaused == false) engineGame.ChessWatch.TogglePause();
    }

    public void evtResumed(object sender, EventArgs e) {
        if (engineGame?.ChessWatch.IsPaused == true) engineGame.ChessWatch.TogglePause();
        // With no game in progress the level board is redrawn. Otherwise the current position is
        // redrawn.
        if (game == null) ZeigeLevelBrett();
        else ShowPosition();
    }

    public void evtDestroying(object sender, EventArgs e) {
        StopBlinking();
        clockTimer.Stop();
        engineGame?.EvtDestroying();
        graphicsView.AbortAnimation("FadeTo");
    }
}
