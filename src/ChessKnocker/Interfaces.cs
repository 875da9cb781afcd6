using ChessBasis;
using PuzzlePecker;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// The screen side of the game flow: MssSpiel and the level provider call it, MainPage implements it.
/// </summary>
public interface IMssGrafik
{
    MssLevelProvider LevelProvider { get; }
    AnimationStyle AnimationStyle { get; }
    BlindTyp CurrBlindTyp { get; }
    Player PlayerAtBottom { get; }
    double FeldSize { get; }
    double FullWidth { get; }
    double RandSizeByFeldSize { get; }
    void Assert(bool condition, string message);
    /// <summary>
    /// The saved game state, empty when there is none.
    /// </summary>
    Diss LiesSpielStand();
    void SchreibeSpielStand(Li<string> lines);
    void StarteSpiel();
    void ZeigeLevelBrett();
    void SpieleLevel(IMssLevel level);
    void StateChanged();
}

internal interface IMssSpiel
{
    MssState State { get; }
}

public interface IMssLevelInfo
{
    string Name { get; }
    bool IsFinished { get; }
    int LevelState { get; }
}

public interface IMssLevel : IMssLevelInfo
{
    PuzzleSet PuzzleSet { get; }
    void SetLevelState(int state);
    int GetPunkte(bool isSuccess, int whichExercise);
    int GetBonus(bool isSuccess);
}

internal enum MssState { LevelbrettWarteAufAuswahl, AufgabeOffen, AufgabeUndLevelFertig, EngineGameOn }

/// <summary>
/// The level states that the board shows.
/// </summary>
internal static class LsFlags
{
    public const int Noch_nicht_geuebt = 1;
    public const int In_training = MssLevel.STATE_OPEN_RED;
    public const int Unlocked_by_WillKnow = 8;
    public const int Failed = 16;
}

/// <summary>
/// A player of an engine game, the human or an engine personality.
/// </summary>
public interface IPersonality
{
    string Name { get; }
    int EloBeforeLastGame(Zeitkontrolle.ZkTyp zkTyp);
    int EloAfterLastGame(Zeitkontrolle.ZkTyp zkTyp);
}

/// <summary>
/// The screen of an engine game: MainPage implements it.
/// </summary>
internal interface IEngineGameGrafik
{
}
