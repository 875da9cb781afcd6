/*
 * Tests the move rules of ChessGame. Positions are built from FEN, moves are given as UCI text,
 * and results are compared as FEN strings, so the board, castling rights, en-passant square and
 * both counters are all checked. The Mv and Play helpers are also used by EngineGameTests.
 */
using ChessBasis;

namespace Mmss.Tests;

public class ChessRulesTests
{
    /// <summary>
    /// The mover is always taken from WhoseTurn, so a move for the other side needs an explicit
    /// Move.
    /// </summary>
    internal static Move Mv(ChessGame g, string uci) => ChessUtilities.MoveFromUci(uci, g.WhoseTurn);

    internal static ChessGame Play(string fen, params string[] moves)
    {
        var g = ChessGame.ChessGameFromFen(fen);
        // Play fails at the first move that is refused, and the message names that move.
        foreach (var m in moves)
            Assert.True(g.MakeMove(Mv(g, m), true), m);
        return g;
    }

    [Fact]
    public void StartPositionHasTwentyMovesAndFenRoundTrips()
    {
        var g = ChessGame.ChessGameFromFen(ChessGame.StartFen);
        // 20 moves: 16 pawn moves plus 4 knight moves.
        Assert.Equal(20, g.GetValidMoves().Count);
        Assert.Equal(ChessGame.StartFen, g.Fen);
        g = Play(ChessGame.StartFen, "e2e4", "c7c5", "g1f3");
        // After c7c5 the en-passant field stays "-" because no white pawn stands beside c5 to
        // take. The knight move sets the halfmove clock to 1.
        Assert.Equal("rnbqkbnr/pp1ppppp/8/2p5/4P3/5N2/PPPP1PPP/RNBQKB1R b KQkq - 1 2", g.Fen);
        Assert.Equal(3, g.Moves.Count);
    }

    [Theory]
    [InlineData("g1f3", true)]
    [InlineData("g1e2", false)] // own pawn there
    [InlineData("g1g3", false)] // no knight move
    [InlineData("f1c4", false)] // bishop blocked
    [InlineData("e2e4", true)]
    [InlineData("e2e5", false)]
    [InlineData("e2d3", false)] // pawn captures only
    [InlineData("d1d3", false)] // queen blocked
    [InlineData("e7e5", false)] // not Black's turn
    public void PiecesMoveByTheirRules(string uci, bool legal)
    {
        var g = ChessGame.ChessGameFromFen(ChessGame.StartFen);
        // Checking and making the move must agree on every case.
        Assert.Equal(legal, g.IsValidMove(new Move(Feld.Create(uci[..2]), Feld.Create(uci[2..]), Player.White)));
        Assert.Equal(legal, g.MakeMove(Mv(g, uci), true));
    }

    [Fact]
    public void SlidersKingAndBlockedPawn()
    {
        var g = ChessGame.ChessGameFromFen("4k3/8/8/3p4/8/1B1Q4/3P4/R3K3 w - - 0 1");
        Assert.True(g.IsValidMove(Mv(g, "b3d5")));
        Assert.True(g.IsValidMove(Mv(g, "d3h7")));
        Assert.True(g.IsValidMove(Mv(g, "a1a8")));
        Assert.False(g.IsValidMove(Mv(g, "a1b2")));
        Assert.False(g.IsValidMove(Mv(g, "d2d4"))); // d3 is taken
        Assert.True(g.IsValidMove(Mv(g, "e1f2")));
    }

    [Fact]
    public void CastlingMovesTheRookAndNeedsRightsFreeAndSafeSquares()
    {
        const string fen = "r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1";
        var g = Play(fen, "e1g1");
        // Short castling puts the king on g1 and the rook on f1, and White's K and Q rights both
        // go.
        Assert.Equal("r3k2r/8/8/8/8/8/8/R4RK1 b kq - 1 1", g.Fen);
        g = Play(fen, "e1g1", "e8c8");
        // Long castling puts the king on c8 and the rook on d8; no rights remain and the move
        // number becomes 2.
        Assert.Equal("2kr3r/8/8/8/8/8/8/R4RK1 w - - 2 2", g.Fen);
        Assert.False(Play(fen, "e1c1").IsValidMove(new Move(Feld.Create("e8"), Feld.Create("c8"), Player.Black))); // d8 attacked
        // not through check, not out of check, not into check
        Assert.False(ChessGame.ChessGameFromFen("r3k2r/8/8/8/8/8/5r2/R3K2R w KQkq - 0 1").IsValidMove(new Move(Feld.Create("e1"), Feld.Create("g1"), Player.White)));
        // The rook on e2 gives check, so castling to either side is barred.
        Assert.False(ChessGame.ChessGameFromFen("r3k2r/8/8/8/8/8/4r3/R3K2R w KQkq - 0 1").IsValidMove(new Move(Feld.Create("e1"), Feld.Create("c1"), Player.White)));
        // The rook on g2 covers g1, the king's target square.
        Assert.False(ChessGame.ChessGameFromFen("r3k2r/8/8/8/8/8/6r1/R3K2R w KQkq - 0 1").IsValidMove(new Move(Feld.Create("e1"), Feld.Create("g1"), Player.White)));
        // not after the king or the rook moved
        g = Play(fen, "e1e2", "e8e7", "e2e1", "e7e8");
        // The king went out and back to e1; the rights are lost even though the position looks the
        // same.
        Assert.False(g.IsValidMove(Mv(g, "e1g1")));
        g = Play(fen, "h1h2", "a8a7", "h2h1", "a7a8");
        Assert.False(g.IsValidMove(Mv(g, "e1g1")));
        Assert.True(g.IsValidMove(Mv(g, "e1c1")));
        // Only the moved rooks lose their sides: "Qk" remains. The halfmove clock is 4 after four
        // quiet moves, and the move number is 3.
        Assert.Equal("r3k2r/8/8/8/8/8/8/R3K2R w Qk - 4 3", g.Fen);
    }

    [Fact]
    public void EnPassantTakesThePawnOnlyRightAfterTheDoubleStep()
    {
        var g = Play("4k3/3p4/8/4P3/8/8/8/4K3 b - - 0 1", "d7d5");
        // The en-passant square d6 is written because the e5 pawn can take there.
        Assert.Equal("4k3/8/8/3pP3/8/8/8/4K3 w - d6 0 2", g.Fen);
        var later = Play(g.Fen, "e1e2", "e8e7");
        // Two moves later the en-passant right has lapsed.
        Assert.False(later.IsValidMove(Mv(later, "e5d6")));
        Assert.True(g.MakeMove(Mv(g, "e5d6"), true));
        // The capture removes the d5 pawn and resets the halfmove clock to 0.
        Assert.Equal("4k3/8/3P4/8/8/8/8/4K3 b - - 0 2", g.Fen);
    }

    [Fact]
    public void PromotionGivesTheChosenPieceOrAQueen()
    {
        const string fen = "1r2k3/2P5/8/8/8/8/8/4K3 w - - 0 1";
        // Without a letter a promotion becomes a queen; "n" gives a knight, whether capturing on
        // b8 or pushing to c8.
        Assert.Equal("1Q2k3/8/8/8/8/8/8/4K3 b - - 0 1", Play(fen, "c7b8").Fen);
        Assert.Equal("1N2k3/8/8/8/8/8/8/4K3 b - - 0 1", Play(fen, "c7b8n").Fen);
        Assert.Equal("1rQ1k3/8/8/8/8/8/8/4K3 b - - 0 1", Play(fen, "c7c8").Fen);
        // The promotion letter is kept when the move is written as text.
        Assert.Equal("c7b8n", Mv(ChessGame.ChessGameFromFen(fen), "c7b8n").ToString());
    }

    [Fact]
    public void CheckMateAndStalemateSetTheGameState()
    {
        // f3, e5, g4 and then Qh4 is the shortest mate.
        var g = Play(ChessGame.StartFen, "f2f3", "e7e5", "g2g4");
        Assert.Equal(GameState.Normal, g.GameState);
        Assert.True(g.MakeMove(Mv(g, "d8h4"), true));
        Assert.Equal(GameState.WhiteCheckmated, g.GameState);
        Assert.True(g.IsEndOfGame);
        Assert.Empty(g.GetValidMoves());
        // After mate there are no moves, so MakeMove refuses.
        Assert.False(g.MakeMove(Mv(g, "e1f2"), true));

        g = Play("4k3/8/8/8/8/8/8/R3K3 w - - 0 1", "a1a8");
        Assert.Equal(GameState.BlackInCheck, g.GameState);
        Assert.False(g.IsEndOfGame);
        Assert.True(g.IsValidMove(Mv(g, "e8e7")));
        // The rook on a8 covers all of rank 8, so d8 is barred while e7 is free.
        Assert.False(g.IsValidMove(Mv(g, "e8d8")));

        // Qf7 leaves the h8 king without moves and not in check; with the white king on g6, Qf8
        // instead gives mate.
        g = Play("7k/8/6K1/8/8/8/8/5Q2 w - - 0 1", "f1f7");
        Assert.Equal(GameState.Stalemate, g.GameState);
        Assert.True(g.IsEndOfGame);
        Assert.Equal(GameState.BlackCheckmated, Play("7k/8/6K1/8/8/8/8/5Q2 w - - 0 1", "f1f8").GameState);
    }

    [Fact]
    public void PinnedPieceMayNotLeaveTheLine()
    {
        var g = ChessGame.ChessGameFromFen("4k3/4r3/8/8/8/8/4N3/4K3 w - - 0 1");
        // The knight is pinned by the e7 rook against its king; the state stays Normal because
        // there is no check.
        Assert.False(g.IsValidMove(Mv(g, "e2c3")));
        Assert.Equal(GameState.Normal, g.GameState);
    }
}
