/*
 * Represents the human player as an IPersonality, backed by a per-time-control RatingSet. If no
 * name is given, it defaults to "human", which is the same string DbGameData checks.
 */
using ChessBasis;
using WelmeTor;

namespace ChessKnocker;

internal class HumanPersonality : IPersonality
{
    public const string DefaultName = "human";

    public HumanPersonality(RatingSet ratings, string? name = null)
    {
        Name = string.IsNullOrEmpty(name) ? DefaultName : name;
        Ratings = ratings;
    }

    public string Name { get; private set; }
    public readonly RatingSet Ratings;

    public int EloBeforeLastGame(ChessBasis.Zeitkontrolle.ZkTyp zkTyp)
    {
        // Undoes the last change to get the earlier rating. For example, a rating of 1510 after a
        // +10 change gives 1500.
        return (Ratings[zkTyp].Rating - Ratings[zkTyp].LastChange).ToInt();
    }

    public int EloAfterLastGame(ChessBasis.Zeitkontrolle.ZkTyp zkTyp)
    {
        return Ratings[zkTyp].Rating.ToInt();
    }
}
