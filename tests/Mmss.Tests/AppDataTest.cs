/*
 * Each test instance gets its own temporary app-data folder. The folder is handed over through the
 * MMSS_APP_DATA environment variable, which the storage helper reads, and it is removed again on
 * Dispose. Parallel tests are turned off because that variable is shared by the whole process.
 * TestGrafik records saved lines, played levels and board shows so that tests can check them.
 */
using ChessBasis;
using ChessKnocker;
using WelmeTor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mmss.Tests;

/// <summary>
/// Gives each test its own app-data folder.
/// </summary>
public abstract class AppDataTest : IDisposable
{
    /// <summary>
    /// The folder is not created here; reading FileSystem.AppDataDirectory creates it on first use.
    /// </summary>
    protected readonly string AppData = Path.Combine(Path.GetTempPath(), "mmss-" + Guid.NewGuid());

    protected AppDataTest() => Environment.SetEnvironmentVariable("MMSS_APP_DATA", AppData);

    public virtual void Dispose()
    {
        // The variable is cleared before deleting, so later code falls back to the default folder.
        Environment.SetEnvironmentVariable("MMSS_APP_DATA", null);
        if (Directory.Exists(AppData))
            Directory.Delete(AppData, true);
    }
}

/// <summary>
/// Stands in for the page: keeps the saved game state and what it was asked to show.
/// </summary>
internal class TestGrafik : IMssGrafik
{
    /// <summary>
    /// Handing this list to a new TestGrafik makes LiesSpielStand return the same lines, which
    /// simulates a restart.
    /// </summary>
    public Li<string> Saved = new();
    public IMssLevel Played;
    public int BoardShown;

    /// <summary>
    /// The provider gets this object as its graphics, so its asserts go to xUnit.
    /// </summary>
    public TestGrafik() => LevelProvider = new MssLevelProvider(this);

    public MssLevelProvider LevelProvider { get; }
    public AnimationStyle AnimationStyle => AnimationStyle.Styles[0];
    public BlindTyp CurrBlindTyp => BlindTyp.None;
    public Player PlayerAtBottom => Player.White;
    public double FeldSize => 40;
    public double FullWidth => 360;
    public double RandSizeByFeldSize => 0.5;
    public void Assert(bool condition, string message) => Xunit.Assert.True(condition, message);
    public Diss LiesSpielStand() => new(string.Join("\n", Saved));
    public void SchreibeSpielStand(Li<string> lines) => Saved = lines;
    public void StarteSpiel() { }
    public void ZeigeLevelBrett() => BoardShown++;
    public void SpieleLevel(IMssLevel level) => Played = level;
    public void StateChanged() { }
}
