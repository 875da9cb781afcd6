/*
 * Tracks the remaining thinking time for two players with one Stopwatch each. Each player starts
 * with the base budget, and StartClockFor credits the increment to the player who just moved
 * before it switches the running clock. Remaining time is that player's budget minus their
 * stopwatch's elapsed time, so it can go negative. Pausing stops and later restarts the clock of
 * whoever is to move.
 */
using System;
using System.Diagnostics;

namespace ChessBasis {
internal class ChessWatch {
  DateTime startOfPause;
  bool isPaused;
  public readonly int BaseMilliSecs;
  public readonly int IncMilliSecs;
  public readonly Zeitkontrolle Zeitkontrolle;
  readonly Stopwatch[] clocks;
  readonly int[] milliSecsForPlayer;

  public ChessWatch(Zeitkontrolle zk) : this(zk.EngineBaseSecs, zk.EngineIncMilliSecs) { Zeitkontrolle = zk; }

  private ChessWatch(int baseSecs, int incMilliSecs) {
    clocks = new Stopwatch[] { new Stopwatch(), new Stopwatch() };
    BaseMilliSecs = baseSecs * 1000;
    IncMilliSecs = incMilliSecs;
    milliSecsForPlayer = new int[] { BaseMilliSecs, BaseMilliSecs };
  }

  public void StartClockFor(Player whoseTurn) {
    WhoseTurn = whoseTurn;
    // The increment goes to the opponent of the player now to move, which is the one who just
    // moved. The very first call also credits it: StartClockFor(White) gives Black one increment.
    milliSecsForPlayer[(int)ChessUtilities.Opponent(whoseTurn)] += IncMilliSecs;
    // While paused, only the turn is recorded. When the pause is lifted, the IsPaused setter
    // starts the clock of whoever is to move.
    if (!IsPaused) {
      clocks[(int)whoseTurn].Start();
      clocks[(int)ChessUtilities.Opponent(whoseTurn)].Stop();
    }
  }

  public void TogglePause() {
    IsPaused = !IsPaused;
    if (IsPaused) {
      startOfPause = DateTime.Now;
    } else {
      // Holds only the length of the most recent pause, not a running total.
      PauseTime = DateTime.Now - startOfPause;
    }
  }

  public TimeSpan PauseTime { get; private set; }

  public bool IsPaused {
    get { return isPaused; }
    private set {
      isPaused = value;
      if (value) clocks[(int)WhoseTurn].Stop(); else clocks[(int)WhoseTurn].Start();
    }
  }

  public Player WhoseTurn { get; private set; }
  /// <summary>
  /// Example: base 300000, one increment of 2000, 61000 elapsed gives 241000. The result goes below
  /// zero once time runs out.
  /// </summary>
  public int MilliSecsLeft(Player which) { return milliSecsForPlayer[(int)which] - (int)clocks[(int)which].ElapsedMilliseconds; }
  /// <summary>
  /// An untimed control never flags, however negative the time.
  /// </summary>
  public bool IsFlagged(Player which) { return MilliSecsLeft(which) <= 0 && Zeitkontrolle.Typ!= ChessBasis.Zeitkontrolle.ZkTyp.Untimed; }
  public bool IsAnyPlayerFlagged { get { return IsFlagged(Player.White) || IsFlagged(Player.Black); } }

  private static readonly TimeSpan TimeSpanHour = TimeSpan.FromHours(1);
  public string TimeLeft(Player which, int format = 1) {
    var millisecs = MilliSecsLeft(which);
    // The sign is dropped here and added back as a leading "-".
    TimeSpan ts = (millisecs >= 0) ? TimeSpan.FromMilliseconds(millisecs) : (TimeSpan.FromMilliseconds(-millisecs));
    // Example: 3723000 ms is at least an hour, so it shows "1:02:03", while 65000 ms shows
    // "01:05".
    var s = (format == 1) ? ts < TimeSpanHour ? ts.ToString(@"mm\:ss") : ts.ToString(@"h\:mm\:ss") : "unk format " + format;
    return (millisecs < 0) ? "-" + s : s;
  }
  public override string ToString() { return TimeLeft(Player.White) + " - " + TimeLeft(Player.Black); }

  /// <summary>
  /// Switches turns every five seconds in an endless loop.
  /// </summary>
  public static void Test() {
    var chesswatch = new ChessWatch(100, 200);
    var player = Player.White;
    while (true) {
      chesswatch.StartClockFor(player);
      System.Threading.Thread.Sleep(5000);
      player = ChessUtilities.Opponent(player);
    }
  }
}
}
