/*
 * Checks how puzzle records are parsed. In the Welrelor form, answer text in German notation
 * becomes moves on a given position, and choice questions and invalid records are recognised. The
 * Lichess-style line yields its FEN, its legal moves and its themes. A PuzzleSet reads lines,
 * finds puzzles by id and writes the try count back.
 */
using ChessBasis;
using PuzzlePecker;
using WelmeTor;

namespace Mmss.Tests;

public class PuzzleTests
{
    /// <summary>
    /// A Lichess-style record after the TR;C;TT header: id, FEN, moves, rating and other numbers,
    /// then the themes. TR=2 is read as two tries.
    /// </summary>
    internal const string ForkLine = "TR=2;C=1;TT=0;P=T0001,8/3q2kp/6p1/8/3N4/8/5PPP/6K1 b - - 0 1,d7c7 d4e6 g7f6 e6c7,1200,80,90,100,fork short,,";

    /// <summary>
    /// Fields of a Welrelor record are separated by %^. The record needs the FEN so that the answer
    /// text can be matched against legal moves.
    /// </summary>
    static WelrelorPuzzle Welrelor(string id, string fen, string antwort, string frage = "Was spielt Weiß?")
        => new(new WelrelorPuzzleBase($"TR=0;C=0;TT=0;P={id},FRAGE:{frage}%^ANTWORT:{antwort}%^Fen:{fen}%^Level:2%", 0));

    /// <summary>
    /// Joins the moves with spaces, which the asserts compare with UCI text.
    /// </summary>
    static string Moves(LichessPuzzle p) => string.Join(" ", p.Moves);

    const string Italian = "r1bqkbnr/pppp1ppp/2n5/4p3/4P3/5N2/PPPP1PPP/RNBQKB1R w KQkq - 2 3";

    [Theory]
    [InlineData(Italian, "Sf3xe5 Sc6xe5", "f3e5 c6e5")]                                   // long moves
    [InlineData(Italian, "Se5 Sxe5", "f3e5 c6e5")]                                        // short moves
    [InlineData("rnbqkbnr/ppp1pppp/8/3p4/4P3/8/PPPP1PPP/RNBQKBNR w KQkq d6 0 2", "exd5", "e4d5")]
    [InlineData(Italian, "Weiß gewinnt mit Sf3-e5", "f3e5")]                              // after text
    [InlineData(Italian, "Am besten Se5", "f3e5")]
    [InlineData(Italian, "Sf3xe5 der Springer deckt d7 Sc6xe5", "f3e5 c6e5")]             // no moves
    [InlineData(Italian, "Sf3xe5 e5 ist nicht gedeckt Sc6xe5", "f3e5 c6e5")]
    [InlineData("3r3k/2P1P3/8/8/8/8/8/4K3 w - - 0 1", "exd8D", "e7d8")]                 // promotion
    public void WelrelorAnswersBecomeMoves(string fen, string antwort, string moves)
    {
        var p = Welrelor("j-test1", fen, antwort);
        Assert.Equal(PuzzleType.WelrelorPuzzle, p.PuzzleType);
        // A plain answer record has no choices; these appear only when the FRAGE text lists
        // options.
        Assert.Null(p.Question.Choices);
        Assert.Equal(moves, Moves(p));
    }

    [Fact]
    public void ChoicePuzzleOfTheSampleAndInvalidIds()
    {
        var b = new WelrelorPuzzleBase("TR=0;C=0;TT=0;P=j-MoyXm,FRAGE:Weiß zog ...... Ist Schwarz matt oder sieht das bloß so aus?%\\\\y%\\\\i Ja, sieht man doch.%\\\\i Nein, \r\n     Schwarz kann den Turm, der Schach gibt, schlagen.%\\\\i Nein, der König kann leicht ausweichen.\r\n   %\\\\i Nein, Schwarz kann eine Figur dazwischen stellen.%\\\\z %^ANTWORT:b.%^Sachgebiet:matt, \r\n  matt_gl%^Fen:8/R7/1p6/k1b5/P4p2/2P1p3/1P6/7K b - - 0 1%^Level:2%^Extra_2:  testmatt %", 0);
        Assert.False(b.IsInvalid);
        Assert.Equal("614", b.Rating);
        Assert.Equal(new[] { "matt", "matt_gl" }, b.Tags);
        var q = new WelrelorPuzzle(b).Question;
        Assert.Equal("Weiß zog ...... Ist Schwarz matt oder sieht das bloß so aus?", q.Text);
        Assert.Equal(4, q.Choices.Count);
        Assert.Equal("Nein, Schwarz kann den Turm, der Schach gibt, schlagen.", q.Choices[1]);
        Assert.Equal(q.Choices[1], q.CorrectQuestion);
        Assert.Equal("b.", q.Answer);

        // A record without FRAGE still gives moves and yields an empty question text, not null.
        var noQuestion = new WelrelorPuzzle(new WelrelorPuzzleBase("TR=0;C=0;TT=0;P=j-test2,ANTWORT:Se5%^Fen:" + Italian + "%^Level:1%", 0));
        Assert.Equal(("", "f3e5"), (noQuestion.Question.Text, Moves(noQuestion)));

        // Both records are expected to be invalid: the first for its id, even though it has a FEN,
        // and the second because it has no Fen field.
        Assert.True(new WelrelorPuzzleBase("TR=0;C=0;TT=0;P=j-jhVnf,FRAGE:x%^ANTWORT:Se5%^Fen:" + Italian + "%^Level:1%", 0).IsInvalid);
        Assert.True(new WelrelorPuzzleBase("TR=0;C=0;TT=0;P=j-other,FRAGE:x%^ANTWORT:Se5%^Level:1%", 0).IsInvalid);
    }

    [Fact]
    public void LichessLineGivesFenLegalMovesAndThemes()
    {
        var p = new LichessPuzzle(new PuzzleBase(ForkLine, 0));
        Assert.Equal("8/3q2kp/6p1/8/3N4/8/5PPP/6K1 b - - 0 1", p.Fen);
        Assert.Equal("d7c7 d4e6 g7f6 e6c7", Moves(p));
        Assert.Equal(Player.Black, p.Moves[0].Player);
        Assert.Equal(Player.White, p.Moves[1].Player);
        Assert.Equal(new[] { "fork", "short" }, p.Motifs);
        Assert.Null(p.Question);
        // an illegal move ends the list
        Assert.Equal("d7c7", Moves(new LichessPuzzle(new PuzzleBase(ForkLine.Replace("d4e6", "d4e7"), 0))));
    }

    [Fact]
    public void PuzzleSetReadsFindsAndWritesBack()
    {
        // The empty middle line is skipped when reading, so the set ends up with two puzzles.
        var lines = new[] { ForkLine, "", ForkLine.Replace("T0001", "t0002").Replace("TR=2;C=1", "TR=0;C=0") }.ToLi();
        var set = new PuzzleSet();
        set.ReadFromLines(lines, "simplestPzl");
        Assert.Equal(2, set.Puzzles.Count);
        // An unchanged set writes back exactly the lines it read.
        Assert.Equal(new[] { lines[0], lines[2] }, set.GetLinesForWriting());
        Assert.Equal(2, set.Puzzles[0].Tries);
        // With false the id must match in case as well, so T0002 misses t0002. With true the id is
        // matched as a case-insensitive pattern on the whole id: t000. finds both, while T000
        // finds none.
        Assert.Empty(set.FindPuzzleById("T0002", false));
        Assert.Equal("t0002", Assert.Single(set.FindPuzzleById("T0002", true)).LichessId);
        Assert.Equal(2, set.FindPuzzleById("t000.", true).Count);
        Assert.Empty(set.FindPuzzleById("T000", true));
        // The tries of the second puzzle go from 0 to 1, and the written line's TR field follows.
        set.Puzzles[1].Tries++;
        Assert.StartsWith("TR=1;C=0;TT=0;P=t0002,", set.GetLinesForWriting()[1]);
    }
}
