/*
 * Covers the roster of engine personalities, Polyglot opening books, parsing of engine output,
 * game results and the game database. Books are written as binary files into the Books folder of
 * this instance's app data and then read back by name. The database file also lands in that
 * folder, so every test starts empty.
 */
using System.Buffers.Binary;
using ChessBasis;
using ChessKnocker;
using WelmeTor;

namespace Mmss.Tests;

public class EngineGameTests : AppDataTest
{
    /// <summary>
    /// First throws if no time control has this button string.
    /// </summary>
    static Zeitkontrolle Zk(string s) => Zeitkontrolle.Zeitkontrollen.First(z => z.ToButtonStr == s);

    /// <summary>
    /// An empty rating string gives default ratings of 1500.
    /// </summary>
    static HumanPersonality Human() => new(new RatingSet("", BlindTyp.None));

    [Fact]
    public void RosterHasGermanNamesFittedStrengthsAndIsSorted()
    {
        Personality.CreatePlayers("DE");
        Assert.Equal(80, Personality.Players.Count);
        // The roster must come out ordered by OuterElo.
        Assert.Equal(Personality.Players.OrderBy(p => p.OuterElo).Select(p => p.Name), Personality.Players.Select(p => p.Name));
        var affe = Personality.Get("Affe");
        Assert.Equal("Monkey", affe.Synonym);
        Assert.Equal(409, affe.OuterElo);
        Assert.Equal(1495, Personality.Get("Emu").OuterElo);
        // Get matches the Name only, not the Synonym.
        Assert.Null(Personality.Get("Monkey"));
    }

    /// <summary>
    /// Builds one 16-byte Polyglot record: an 8-byte big-endian key, a 2-byte move, a 2-byte weight
    /// and 4 zero bytes. In the move, the to-square fills the low 6 bits and the from-square the
    /// next 6, with square = file + 8 × rank. For example, e2e4 is 28 | 12 &lt;&lt; 6 = 796.
    /// </summary>
    static byte[] Entry(ulong key, string uci, ushort weight)
    {
        var e = new byte[16];
        BinaryPrimitives.WriteUInt64BigEndian(e, key);
        int sq(int i) => (uci[i] - 'a') + 8 * (uci[i + 1] - '1');
        BinaryPrimitives.WriteUInt16BigEndian(e.AsSpan(8), (ushort)(sq(2) | sq(0) << 6));
        BinaryPrimitives.WriteUInt16BigEndian(e.AsSpan(10), weight);
        return e;
    }

    PolyglotBook Book(string name, params (ulong key, string uci, ushort weight)[] entries)
    {
        Directory.CreateDirectory(Path.Combine(AppData, "Books"));
        // Records are sorted by key, as the Polyglot format keeps them.
        File.WriteAllBytes(Path.Combine(AppData, "Books", name), entries.OrderBy(e => e.key).SelectMany(e => Entry(e.key, e.uci, e.weight)).ToArray());
        // The name is read relative to the Books folder.
        return PolyglotReader.Instance.Read(name);
    }

    [Fact]
    public void BookFindsPositionsByTheirPolyglotKeys()
    {
        var book = Book("keys.bin", (0x463b96181691fc9c, "e2e4", 1), (0x823c9b50fd114196, "d7d5", 1), (0x0756b94461c50fb0, "e4e5", 1),
            (0x662fafb965db29d4, "f7f5", 1), (0x22a48b5a8e47ff78, "e1e2", 1), (0x652a607ca3f242c1, "e8f7", 1), (0x00fdd303c946bdd9, "g1f3", 1),
            (0x3c8123ea7b067637, "b4c3", 1), (0x5c3f9b829b279560, "g8f6", 1));
        var g = ChessGame.ChessGameFromFen(ChessGame.StartFen);
        // The loop takes book moves until none is found. Getting exactly these seven moves shows
        // that the key computed for each position reached matched its record.
        while (book.GetMoveProportional(g) is Move m)
            g.MakeMove(m, true);
        Assert.Equal("e2e4 d7d5 e4e5 f7f5 e1e2 e8f7 g1f3", string.Join(" ", g.Moves));

        g = ChessRulesTests.Play(ChessGame.StartFen, "a2a4", "b7b5", "h2h4", "b5b4", "c2c4");
        // The book answers with b4c3, an en-passant capture, so the key must account for the
        // double step just played.
        Assert.True(g.MakeMove(book.GetMoveProportional(g), true));
        Assert.True(g.MakeMove(ChessUtilities.MoveFromUci("a1a3", Player.White), true));
        Assert.Equal("g8f6", book.GetMoveProportional(g).ToString());

        Assert.Null(PolyglotReader.Instance.Read("missing.bin"));
        // The position reached here has no record in this book.
        Assert.Null(PolyglotReader.Instance.Read("Tca2050.bin").GetMoveProportional(g));
        var list = PolyglotReader.Instance.ReadBookList();
        Assert.Equal(1450, list[0].Item1);
        Assert.DoesNotContain(list, t => t.Item2 == "karpov");
        // The book list comes sorted by its number, and 1450 is the lowest.
        Assert.Equal(list.OrderBy(t => t.Item1), list);
    }

    [Fact]
    public void BookMovesComeByWeightAndCastlingBecomesTheKingsMove()
    {
        var castle = ChessRulesTests.Play(ChessGame.StartFen, "e2e4", "e7e5", "g1f3", "b8c6", "f1c4", "g8f6");
        // Weights 3 and 1 give e2e4 about 3/4 of the time: 300 of 400 draws, with room from 250 to
        // 350. Castling is stored as the king taking its own rook, e1h1.
        var book = Book("w.bin", (0x463b96181691fc9c, "e2e4", 3), (0x463b96181691fc9c, "d2d4", 1), (PolyglotBook.Key(castle), "e1h1", 1));
        var start = ChessGame.ChessGameFromFen(ChessGame.StartFen);
        int e4 = Enumerable.Range(0, 400).Count(_ => book.GetMoveProportional(start).ToString() == "e2e4");
        Assert.InRange(e4, 250, 350);
        var o = book.GetMoveProportional(castle);
        // The book move is turned back into the king's two-square move.
        Assert.Equal("e1g1", o.ToString());
        Assert.True(castle.MakeMove(o, true));
        Assert.StartsWith("r1bqkb1r/pppp1ppp/2n2n2/4p3/2B1P3/5N2/PPPP1PPP/RNBQ1RK1 b kq", castle.Fen);
    }

    [Fact]
    public async Task EngineBestMoveDropsThePonderSuggestion()
    {
        // The engine lines are queued before BestMove is called. The ponder part is dropped, and
        // the score of 31 comes from the info line. WaitAsync makes a hang fail after 10 seconds.
        var mci = (HiLevelMci)Activator.CreateInstance(typeof(HiLevelMci), true);
        mci.WriteLine("info depth 5 score cp 31 pv g1f3 g8f6");
        mci.WriteLine("bestmove g1f3 ponder g8f6");
        var move = await mci.BestMove(ChessGame.ChessGameFromFen(ChessGame.StartFen), new ChessWatch(Zk("5 + 3"))).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(("g1f3", 31), (move?.ToString(), mci.EngineScoreCp));
    }

    static DbGameData Data(string fen, IPersonality white, IPersonality black, BlindTyp bt = BlindTyp.None, string zk = "5 + 3")
        => new(ChessGame.ChessGameFromFen(fen), Zk(zk), white, black, bt);

    /// <summary>
    /// Three finished positions: White mated, Black mated, and stalemate with Black to move.
    /// </summary>
    const string WhiteMated = "rnb1kbnr/pppp1ppp/8/4p3/6Pq/5P2/PPPPP2P/RNBQKBNR w KQkq - 1 3";
    const string BlackMated = "5Q1k/8/6K1/8/8/8/8/8 b - - 0 1";
    const string Stalemate = "7k/5Q2/6K1/8/8/8/8/8 b - - 0 1";

    [Fact]
    public void ResultsForTheHumanAndForPgn()
    {
        Personality.CreatePlayers("DE");
        IPersonality h = Human(), e = Personality.Get("Affe");
        // ResultForHuman is from the human's side ('+' win, 'o' loss, '=' draw, '*' open).
        // ResultForPgn is from White's side, so the same mate reads differently when the colours
        // swap.
        Assert.Equal(('+', "1-0"), (Data(BlackMated, h, e).ResultForHuman, Data(BlackMated, h, e).ResultForPgn));
        Assert.Equal(('o', "0-1"), (Data(WhiteMated, h, e).ResultForHuman, Data(WhiteMated, h, e).ResultForPgn));
        Assert.Equal(('+', "0-1"), (Data(WhiteMated, e, h).ResultForHuman, Data(WhiteMated, e, h).ResultForPgn));
        Assert.Equal(('o', "1-0"), (Data(BlackMated, e, h).ResultForHuman, Data(BlackMated, e, h).ResultForPgn));
        Assert.Equal(('=', "1/2-1/2"), (Data(Stalemate, h, e).ResultForHuman, Data(Stalemate, e, h).ResultForPgn));
        Assert.Equal(('*', "*"), (Data(ChessGame.StartFen, h, e).ResultForHuman, Data(ChessGame.StartFen, h, e).ResultForPgn));
        Assert.Equal(1500, Data(ChessGame.StartFen, h, e).WhiteElo);
        var flagged = ChessGame.ChessGameFromFen(ChessGame.StartFen);
        // A flag fall ends the game even though the board position is the start.
        flagged.SetFlagFall(Player.Black);
        Assert.True(flagged.IsEndOfGame);
        var d = new DbGameData(flagged, Zk("5 + 3"), h, e, BlindTyp.None);
        Assert.Equal(('+', "1-0"), (d.ResultForHuman, d.ResultForPgn));
    }

    [Fact]
    public async Task GameDatabaseSavesFindsPagesAndDeletes()
    {
        Personality.CreatePlayers("DE");
        // MyDb is built through its non-public constructor.
        var db = (MyDb)Activator.CreateInstance(typeof(MyDb), true);
        IPersonality h = Human(), e = Personality.Get("Affe");
        var games = new[] { Data(BlackMated, h, e), Data(WhiteMated, e, h), Data(Stalemate, h, e, BlindTyp.HalfBlind), Data(Stalemate, h, e, zk: "1 + 0") };
        for (int i = 0; i < games.Length; i++)
            await db.SaveGameAsync(new DbGame { Data = games[i], Moves = "move" + i });
        Assert.True(File.Exists(Path.Combine(AppData, MyDb.DatabaseFilename)));
        Assert.Equal(new[] { 1, 2, 3, 4 }, games.Select(g => g.Id));
        var moves = await db.GetGameMovesAsync(new[] { 2, 3 });
        Assert.Equal(new[] { (2, "move1"), (3, "move2") }, moves.OrderBy(m => m.Id).Select(m => (m.Id, m.Moves)));

        // Games 1 to 3 are "5 + 3" and game 4 is "1 + 0". The count of three includes the
        // half-blind game, so this query does not filter by blind type.
        Assert.Equal(3, (await db.GetGameDataAsync("human", Zeitkontrolle.ZkTyp.Blitz)).Count);
        Assert.Single(await db.GetGameDataAsync("human", Zeitkontrolle.ZkTyp.Bullet));
        var last = await db.GetLastNGameDatasAsync("human", Zeitkontrolle.ZkTyp.Blitz, BlindTyp.None, 1);
        // Filtered to BlindTyp.None, the newest such game is 2, because 3 is half-blind.
        Assert.Equal(2, Assert.Single(last).Id);
        // With the games newest first (4, 3, 2, 1), the result 3, 2 is the run of two that starts
        // after the first entry.
        Assert.Equal(new[] { 3, 2 }, (await db.GetGameDatasAsync("human", 1, 2)).Select(g => g.Id));
        Assert.Equal(GameState.WhiteCheckmated, (await db.GetGameDataAsync(2)).State);

        games[0].State = GameState.Stalemate;
        // Saving a game that already has an id changes that row instead of adding one.
        await db.SaveGameAsync(new DbGame { Data = games[0], Moves = "changed" });
        Assert.Equal('=', (await db.GetGameDataAsync(1)).ResultForHuman);
        await db.DeleteGameAsync(2);
        Assert.Null(await db.GetGameDataAsync(2));
        // Deleting removes the game's moves as well as its data.
        Assert.Empty(await db.GetGameMovesAsync(new[] { 2 }));
        Assert.Equal("changed", Assert.Single(await db.GetGameMovesAsync(new[] { 1 })).Moves);
    }
}
