/*
 * Draws one board square as an absolute layout with two overlaid layers: a piece layer (colored
 * box plus glyph label) and a level layer (colored box plus abbreviation label), with one layer
 * shown at a time. Piece calls set the glyph and the selection or highlight colors and hide the
 * level layer. Level calls show the level layer and color it from a level's state. The square's
 * identity lives in a swappable FeldTag. Colors come from the board style function and looked-up
 * resources. Squares built for a level description get no piece layer and no tap handling.
 */
using WelmeTor;
using ChessBasis;
using ChessKnocker;

namespace MauiApp1;

class BrettFeld : AbsoluteLayout {
    readonly Label labelForPieces;
    readonly BoxView boxForPieces;
    readonly Label labelForLevels;
    readonly BoxView boxForLevels;
    double fontFeldSize;
    /// <summary>
    /// False for level-description squares, which then never start blinking.
    /// </summary>
    readonly bool canBlinkInLevelBrett;
    AlveBex.IPieceFontAdapter fontAdapter;
    private Func<BoardStyle> getBoardStyleFunc;
    private Color whitePieceColor, blackPieceColor;
    private bool IsAllBlackFigurines;

    /// <summary>
    /// Boxes get bounds (0, 0, feldSize, feldSize) and labels are inset by bfDelta with side
    /// fontFeldSize; for example feldSize 50, fontFeldSize 40 and bfDelta 5 leave a 5-unit margin
    /// all round.
    /// </summary>
    internal BrettFeld(
       Action<object, EventArgs> clickEvent, int linie, int reihe, double fontFeldSize, double feldSize, double bfDelta,
       AlveBex.IPieceFontAdapter adapter, Func<BoardStyle> getBoardStyleFunc, bool isForLevelDescription = false) {
        this.fontFeldSize = fontFeldSize;
        canBlinkInLevelBrett = !isForLevelDescription;
        this.getBoardStyleFunc = getBoardStyleFunc;
        Feld feld = new((Linie)linie, (Reihe)reihe);
        FeldTag = new(feld);
        labelForPieces = new() {
            FontSize = fontFeldSize,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        labelForPieces.Style = this.FindStyle("BrettFeldLabelStyle");
        // Must come after labelForPieces is created, because the setter writes its font family.
        FontAdapter = adapter;
        boxForLevels = new() {
            Color = Colors.Red,
            CornerRadius = 10,
            IsVisible = false
        };
        // Each box is added before its label so the label draws on top of it.
        Add(boxForLevels);
        AbsoluteLayout.SetLayoutBounds(boxForLevels, new Rect(0, 0, feldSize, feldSize));
        labelForLevels = new() {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = getBoardStyleFunc().LevelbrettColor,
            IsVisible = false
        };
        labelForLevels.Style = labelForPieces.Style;
        Add(labelForLevels);
        AbsoluteLayout.SetLayoutBounds(labelForLevels, new Rect(bfDelta, bfDelta, fontFeldSize, fontFeldSize));

        // Level-description squares skip this block, so boxForPieces stays null and labelForPieces
        // is never added to the layout.
        if (!isForLevelDescription) {
            // Nun aber den Clickevent ordentlich handeln:
            TapGestureRecognizer tapGestureRecognizer = new();
            tapGestureRecognizer.Tapped += (s, e) => clickEvent(s, e);
            labelForPieces.GestureRecognizers.Add(tapGestureRecognizer);
            // The same recognizer sits on both the label and the layout, so a tap anywhere on the
            // square reaches clickEvent.
            GestureRecognizers.Add(tapGestureRecognizer);

            boxForPieces = new() { Color = Colors.Green };
            Add(boxForPieces);
            AbsoluteLayout.SetLayoutBounds(boxForPieces, new Rect(0, 0, feldSize, feldSize));

            Add(labelForPieces);
            AbsoluteLayout.SetLayoutBounds(labelForPieces, new Rect(bfDelta, bfDelta, fontFeldSize, fontFeldSize));
        }
        whitePieceColor = (Color)this.FindResource("WhitePieceColor");
        blackPieceColor = (Color)this.FindResource("BlackPieceColor");
    }

    /// <summary>
    /// Pass the same isForLevelDescription as at construction; the piece layer is resized only when
    /// it exists.
    /// </summary>
    public void FeldSizeChanged(
        double fontFeldSize, double feldSize, double bfDelta, bool isForLevelDescription = false) {
        this.fontFeldSize = this.labelForPieces.FontSize = fontFeldSize;
        var rBox = new Rect(0, 0, feldSize, feldSize);
        var rLabel = new Rect(bfDelta, bfDelta, fontFeldSize, fontFeldSize);
        AbsoluteLayout.SetLayoutBounds(boxForLevels, rBox);
        AbsoluteLayout.SetLayoutBounds(labelForLevels, rLabel);
        if (!isForLevelDescription) {
            AbsoluteLayout.SetLayoutBounds(boxForPieces, rBox);
            AbsoluteLayout.SetLayoutBounds(labelForPieces, rLabel);
        }
    }

    public SelType SelType { get; private set; }

    /// <summary>
    /// Stores the selection so SetSquareNormal can restore its color after a tint.
    /// </summary>
    public void SetPieceSelected(SelType st) {
        SelType = st;
        SetBackgroundColor(st);
    }

    public void SetPieceUnselected() {
        SelType = SelType.None;
        SetSquareNormal();
    }

    public void SetSquareHelp() => SetPieceSelected(SelType.Help);

    /// <summary>
    /// None gives the plain light square color; any other selection reapplies its own color, which
    /// also discards tints added by AddToSquareColor.
    /// </summary>
    public void SetSquareNormal() {
        if (SelType == SelType.None) SetBackgroundColor(getBoardStyleFunc().SquareColorLight);
        else SetPieceSelected(SelType);
    }

    /// <summary>
    /// The three tints add to the current background, so they must follow the base color, and
    /// applying one twice stacks it.
    /// </summary>
    public void SetSquareLastMoveTo() => AddToSquareColor(-10, 55, -10);

    public void SetSquareLastMoveFrom() => AddToSquareColor(0, 25, -5);

    public void SetSquareInCheck() => AddToSquareColor(20, -40, -40);

    /// <summary>
    /// Works in 0 to 255 channels and clamps each sum; for example a green channel of 0.9 gives
    /// 229.5 + 55 = 284.5, which is clamped to 255.
    /// </summary>
    private void AddToSquareColor(int r, int g, int b) {
        Color c = BackgroundColor;
        var nc = new Color(ConfineTo255(r + c.Red * 255), ConfineTo255(g + c.Green * 255), ConfineTo255(b + c.Blue * 255));
        SetBackgroundColor(nc);
    }

    private static int ConfineTo255(float c) => (int)Math.Max(0f, Math.Min(255f, c));

    private void SetBackgroundColor(SelType st) {
        switch (st) {
            case SelType.Good: SetBackgroundColor(Colors.LightGreen); break;
            case SelType.Bad: SetBackgroundColor(Colors.LightSalmon); break;
            case SelType.Help: SetBackgroundColor(Colors.Yellow); break;
            default: SetSquareNormal(); break;
        }
    }

    /// <summary>
    /// Hides the level layer and restores the piece font, because level drawing changes neither of
    /// them back. The three elements are written only when at least one of them differs.
    /// </summary>
    private void SetBackgroundColor(Color c) {
        EnableLevelBrettControls(false);
        this.labelForPieces.FontFamily = this.fontAdapter.FontName;
        if (c != BackgroundColor || labelForPieces.BackgroundColor != c || boxForPieces.Color != c) {
            BackgroundColor = c;
            labelForPieces.BackgroundColor = c;
            boxForPieces.Color = c;
        }
    }

    /// <summary>
    /// An empty square asks the font adapter for the glyph of a space on the square's color (or the
    /// given one) and fills the square. The dummy piece shows no text. A real piece maps to its FEN
    /// letter, lowercased when all figurines are black, and is colored by owner and centered. Only
    /// a real piece sets PieceColor.
    /// </summary>
    public void SetPiece(Piece? piece, AlveBex.SquareColor? feldFarbe = null) {
        var farbe = feldFarbe ?? this.Feld.Farbe;
        if (piece == null) {
            var unicode = this.FontAdapter.GetFontCharForPiece(' ', farbe);
            SetText($"{unicode}");
            FeldTag.PieceColor = null;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
        } else if (piece == DummyPiece.Instance) {
            SetText("");
            FeldTag.PieceColor = null;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
        } else {
            var fenc = ChessUtilities.FenCharOfPiece(piece);
            if (this.IsAllBlackFigurines) fenc = char.ToLower(fenc);
            var unicode = this.FontAdapter.GetFontCharForPiece(fenc, farbe);
            SetText($"{unicode}");
            labelForPieces.TextColor = piece.Owner == Player.White ? whitePieceColor : blackPieceColor;
            FeldTag.PieceColor = piece.Owner;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
        }
    }

    /// <summary>
    /// Because Feld reads from FeldTag, each square afterwards reports the other's square and piece
    /// color.
    /// </summary>
    public static void SwapFeldTags(BrettFeld bf1, BrettFeld bf2) {
        var tmp = bf1.FeldTag;
        bf1.FeldTag = bf2.FeldTag;
        bf2.FeldTag = tmp;
    }

    /// <summary>
    /// True shows the level layer and hides the piece layer; the piece box is null on
    /// level-description squares.
    /// </summary>
    void EnableLevelBrettControls(bool ok) {
        if (this.boxForPieces != null) this.boxForPieces.IsVisible = !ok;
        this.labelForPieces.IsVisible = !ok;
        this.boxForLevels.IsVisible = ok;
        this.labelForLevels.IsVisible = ok;
    }

    /// <summary>
    /// Clears the abbreviation, then picks by state: a null or not-yet-practiced level gets the
    /// style's level color, failed gets the BoardLevelFailed resource, unlocked and in-training get
    /// the level description, and in-training also starts blinking. Other states keep their old
    /// colors. Exceptions are logged and not rethrown, so the stopwatch stop still runs.
    /// </summary>
    public void SetLevelBrettSquareColor(IMssLevelInfo? level, Color backgroundColor = null) {
        Stopwatches.Start("BF.SetLevelBrettSquareColor");
        try {
            EnableLevelBrettControls(true);
            labelForLevels.Text = "";
            if (level == null || level.LevelState == LsFlags.Noch_nicht_geuebt) {
                SetLevelBrettColor(this.getBoardStyleFunc().LevelbrettColor, backgroundColor);
            } else if (level.LevelState == LsFlags.Unlocked_by_WillKnow) {
                SetLevelDescription(level, backgroundColor);
            } else if (level.LevelState == LsFlags.Failed) {
                SetLevelBrettColor(this.FindColor("BoardLevelFailed"), backgroundColor);
            } else if (level.LevelState == LsFlags.In_training) {
                SetLevelDescription(level, backgroundColor);
                BlinkSlowly(GetNextBlinkingMilliSecs());
            }
        } catch (Exception ex) {
            ExLogger.Instance.LogException(ex);
        }
        Stopwatches.Stop("BF.SetLevelBrettSquareColor");
    }

    private LevelDescription SetLevelDescription(IMssLevelInfo level, Color backgroundColor) {
        Stopwatches.Start("BF.SetLevelDescription");
        LevelDescription levelDescription = AppStyle.Current.GetLevelDescription(level, this, this.getBoardStyleFunc());
        this.labelForLevels.Text = levelDescription.Abbrev;
        // Font size scales with the square; for example a factor of 0.5 with fontFeldSize 40 gives
        // 20.
        this.labelForLevels.FontSize = levelDescription.FontSizeByFeldSize * this.fontFeldSize;
        this.labelForLevels.FontFamily = levelDescription.FontFamily;
        this.labelForLevels.TextColor = levelDescription.TextColor;
        SetLevelBrettColor(levelDescription.Color, backgroundColor);
        Stopwatches.Stop("BF.SetLevelDescription");
        return levelDescription;
    }

    /// <summary>
    /// The layout background defaults to white, while the level box and label take c; each one is
    /// written only when it changes.
    /// </summary>
    private void SetLevelBrettColor(Color c, Color backgroundColor) {
        Stopwatches.Start("BF.SetLevelBrettColor");
        Color c2 = backgroundColor ?? Colors.White;
        if (this.BackgroundColor != c2) {
            this.BackgroundColor = c2;
        }
        if (this.labelForLevels.BackgroundColor != c) {
            this.labelForLevels.BackgroundColor = c;
        }
        if (this.boxForLevels.Color != c) {
            this.boxForLevels.Color = c;
        }
        Stopwatches.Stop("BF.SetLevelBrettColor");
    }

    /// <summary>
    /// Shared by all squares, so squares that start blinking one after another get different
    /// periods.
    /// </summary>
    private static WelmeTor.Li<uint> blinkingMilliSecs
        = new uint[] { 550, 600, 650, 700, 750, 800, 850 }.ToLi();
    private static int blinkingCursor = 0;

    private void SetText(string t) => labelForPieces.Text = t;

    void BlinkSlowly(uint millisecs) {
        if (canBlinkInLevelBrett) MainPage.BlinkSlowly(this.labelForLevels, millisecs);
    }
    /// <summary>
    /// Increments before reading, so the first call returns 600, and the call after 850 wraps back
    /// to 550.
    /// </summary>
    static uint GetNextBlinkingMilliSecs() {
        if (++blinkingCursor >= blinkingMilliSecs.Count) blinkingCursor = 0;
        return blinkingMilliSecs[blinkingCursor];
    }

    public Feld Feld => FeldTag.Feld;

    public override string ToString() => Feld.ToString() + " " +
        new object[] { FeldTag.PieceColor }.ToDebug();

    public FeldTag FeldTag { get; private set; }

    /// <summary>
    /// Setting it also updates the piece label's font at once.
    /// </summary>
    public AlveBex.IPieceFontAdapter FontAdapter {
        get => fontAdapter;
        set {
            fontAdapter = value;
            labelForPieces.FontFamily = value.FontName;
        }
    }
}
