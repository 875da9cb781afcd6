/*
 * Unit tests for the small basis types: square parsing, promotion letters, time controls, the
 * chess clock, rating strings, the ini file and the piece-font adapters. Each fact builds its own
 * objects. Only the clock test reaches into private state, through reflection.
 */
using System.Reflection;
using AlveBex;
using ChessBasis;
using WelmeTor;

namespace Mmss.Tests;

public class BasisTests
{
    [Fact]
    public void FeldParsesAndInverts()
    {
        // Feld.Create takes a file letter followed by a rank digit. GetInversion mirrors both
        // axes, so A1 becomes H8.
        Assert.Equal(new Feld(Linie.E, Reihe.Fourth), Feld.Create("e4"));
        Assert.Equal("H8", Feld.Create("A1").GetInversion().ToString());
        Assert.Equal(SquareColor.Black, Feld.Create("a1").Farbe);
        // The errors are ordered by check: an empty string gives null, a wrong length gives an
        // argument error, and a letter or digit off the board gives out-of-range.
        Assert.Throws<ArgumentNullException>(() => Feld.Create(""));
        Assert.Throws<ArgumentException>(() => Feld.Create("e44"));
        Assert.Throws<ArgumentOutOfRangeException>(() => Feld.Create("i4"));
        Assert.Throws<ArgumentOutOfRangeException>(() => Feld.Create("e9"));
    }

    [Fact]
    public void PawnPromotionHelperMapsBothWays()
    {
        Assert.Equal(PawnPromotion.Knight, PawnPromotionHelper.Get('n'));
        Assert.Equal(PawnPromotion.Queen, ChessUtilities.PawnPromotionFromChar('q'));
        Assert.Equal("R", PawnPromotionHelper.GetChar(PawnPromotion.Rook));
        // A king is no promotion piece, so the lookup has no key for it.
        Assert.Throws<KeyNotFoundException>(() => PawnPromotionHelper.Get('k'));
    }

    [Fact]
    public void ZeitkontrolleSortsIntoTypes()
    {
        var typen = Zeitkontrolle.Zeitkontrollen.ToDictionary(z => z.ToButtonStr, z => z.Typ);
        // ToDictionary would throw on a duplicate button string, so this also proves that all 21
        // strings are distinct.
        Assert.Equal(21, typen.Count);
        Assert.Equal(Zeitkontrolle.ZkTyp.Bullet, typen["2 + 1"]);
        Assert.Equal(Zeitkontrolle.ZkTyp.Blitz, typen["3 + 0"]);
        Assert.Equal(Zeitkontrolle.ZkTyp.Rapid, typen["10 + 0"]);
        Assert.Equal(Zeitkontrolle.ZkTyp.Classical, typen["30 + 20"]);
        Assert.Equal(Zeitkontrolle.ZkTyp.Untimed, typen["none"]);
    }

    /// <summary>
    /// This writes the same value into both entries of the private field milliSecsForPlayer. A
    /// rename of that field breaks the test.
    /// </summary>
    static void SetMilliSecs(ChessWatch w, int ms)
        => typeof(ChessWatch).GetField("milliSecsForPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, new[] { ms, ms });

    [Fact]
    public void ChessWatchGivesIncrementsAndFlagsOnlyTimedGames()
    {
        var zk = Zeitkontrolle.Zeitkontrollen.First(z => z.ToButtonStr == "3 + 2");
        var w = new ChessWatch(zk);
        w.StartClockFor(Player.White);
        // Starting White's clock credits the increment to Black: 180000 + 2000 = 182000 ms, shown
        // as "03:02".
        Assert.Equal(182000, w.MilliSecsLeft(Player.Black));
        Assert.InRange(w.MilliSecsLeft(Player.White), 179000, 180000);
        Assert.Equal("03:02", w.TimeLeft(Player.Black));
        w.StartClockFor(Player.Black);
        // Switching to Black gives White the increment: about 180000 less elapsed time, plus 2000.
        Assert.InRange(w.MilliSecsLeft(Player.White), 181000, 182000);
        Assert.False(w.IsAnyPlayerFlagged);
        SetMilliSecs(w, -1000);
        Assert.True(w.IsFlagged(Player.White));
        Assert.StartsWith("-00:01", w.TimeLeft(Player.White));

        // The last time control is the untimed one, so negative time flags no one.
        var untimed = new ChessWatch(Zeitkontrolle.Zeitkontrollen.Last());
        untimed.StartClockFor(Player.White);
        SetMilliSecs(untimed, -1000);
        Assert.False(untimed.IsAnyPlayerFlagged);
    }

    [Fact]
    public void RatingSetsReadAndWriteTheirStrings()
    {
        // The string holds five "rating,lastChange" pairs separated by ';'. The third pair is
        // Rapid and the first is Bullet.
        const string db = "1612.5,-12.5;1500,0;1720,30;1500,0;1400,0";
        var rs = new RatingSet(db, BlindTyp.HalfBlind);
        Assert.Equal(db, rs.ToDbString());
        Assert.Equal(1720, rs[Zeitkontrolle.ZkTyp.Rapid].Rating);
        Assert.Equal(-12.5, rs[Zeitkontrolle.ZkTyp.Bullet].LastChange);
        Assert.Same(rs[Zeitkontrolle.ZkTyp.Rapid], rs.Rapid);
        // An empty string yields five default pairs of 1500,0.
        Assert.Equal("1500,0;1500,0;1500,0;1500,0;1500,0", new RatingSet("", BlindTyp.None).ToDbString());
        var sets = new RatingSets();
        sets.Set(rs);
        // RatingSets keeps one set per BlindTyp.
        Assert.Same(rs, sets.Get(BlindTyp.HalfBlind));
    }

    [Fact]
    public void IniFileKeepsValuesAndSections()
    {
        // A fresh file name per run; the finally block removes the file even when an assert fails.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        try
        {
            var ini = new IniFile(path);
            // A key that is missing returns the given default.
            Assert.Equal("d", ini.ReadValue("S", "k", "d"));
            ini.WriteValue("S", "s", "a=b");
            ini.WriteValue("S", "i", 42);
            ini.WriteValue("S", "b", true);
            var date = new DateTime(2026, 12, 13, 10, 5, 0);
            ini.WriteValue("S", "d", date);
            // The four-argument form stores a value under a sub key and must be read back with the
            // same sub key.
            ini.WriteValue("S", "k", "sub", "v");
            // Writing "i" again replaces 42, as the read of 43 shows.
            ini.WriteValue("S", "i", 43);
            ini.WriteLines("T", new[] { "x=1", "y", "z=2=3" }.ToLi());
            Assert.Equal("a=b", ini.ReadValue("S", "s", ""));
            Assert.Equal(43, ini.ReadValue("S", "i", 0));
            Assert.True(ini.ReadValue("S", "b", false));
            Assert.Equal(date, ini.ReadValue("S", "d", DateTime.MinValue));
            Assert.Equal("v", ini.ReadValue("S", "k", "sub", ""));
            // ReadSection returns key=value lines, so the bare "y" comes back as "y=".
            Assert.Equal(new[] { "x=1", "y=", "z=2=3" }, ini.ReadSection("T"));
            // The value is split at the first '=' only, so "z=2=3" gives "2=3". A missing key
            // gives null.
            Assert.Equal("2=3", ini.ReadSectionAsDiss("T")["z"]);
            Assert.Null(ini.ReadSectionAsDiss("T")["w"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void FontAdaptersMapPiecesGlyphsAndBorders()
    {
        var merida = new ChessMeridaAdapter();
        // The glyph depends on both the piece and the square colour: a white king on a light
        // square gives 'k', a black king on a dark square gives 'L'.
        Assert.Equal('k', merida.GetFontCharForPiece('K', SquareColor.White));
        Assert.Equal('L', merida.GetFontCharForPiece('k', SquareColor.Black));
        Assert.Equal('+', merida.GetFontCharForPiece(' ', SquareColor.Black));
        Assert.Equal('q', merida.GetPieceForFontChar('W'));
        Assert.Equal('I', merida.GetPieceForFontChar(merida.LeftBorder[0]));
        // Border glyphs are indexed by rank from 0 to 7, so 8 is out of range.
        Assert.Equal("%", merida.GetRightBorder(7));
        Assert.Throws<ArgumentOutOfRangeException>(() => merida.GetRightBorder(8));

        IPieceFontAdapter quarter = new ChessBlindfold1Adapter(), half = new ChessBlindfold2Adapter(), blind = new ChessBlindfold3Adapter();
        Assert.True(quarter.IsBlindfold);
        // The quarter-blind font draws the white queen like the white pawn but keeps the two
        // colours apart. The half-blind font merges the colours, and the full-blind font reads
        // every glyph back as an empty square.
        Assert.Equal(quarter.GetFontCharForPiece('Q', SquareColor.White), quarter.GetFontCharForPiece('P', SquareColor.White));
        Assert.NotEqual(quarter.GetFontCharForPiece('q', SquareColor.White), quarter.GetFontCharForPiece('Q', SquareColor.White));
        Assert.Equal(half.GetFontCharForPiece('q', SquareColor.White), half.GetFontCharForPiece('Q', SquareColor.White));
        Assert.Equal(' ', blind.GetPieceForFontChar(blind.GetFontCharForPiece('K', SquareColor.White)));

        var nul = new ChessNullFontAdapter();
        // The null adapter passes the piece letter through unchanged.
        Assert.Equal('N', nul.GetFontCharForPiece('N', SquareColor.Black));
        var alpha2 = new ChessAlpha2Adapter();
        Assert.Equal("\\\\", alpha2.GetRightBorder(3));
        Assert.Equal('I', alpha2.GetPieceForFontChar(alpha2.GetLeftBorder(7)[0]));   // a glyph per rank
        Assert.Equal('r', new ChessISDiagramAdapter().GetPieceForFontChar(new ChessISDiagramAdapter().GetFontCharForPiece('r', SquareColor.White)));
    }
}
