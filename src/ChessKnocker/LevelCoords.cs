/*
 * Identifies a level by its board number and square, and turns it into text such as "1B0" and back
 * through ToString and the string constructor. Equality and the hash code use both Brett and
 * Square. Add changes the square in place, which also changes the hash.
 */
using ChessBasis;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// A level's place: board number and square, "1B0" as text. Rank 0 (B0) has Reihe -1.
/// </summary>
[Serializable]
public class LevelCoords : IEquatable<LevelCoords>
{
    public LevelCoords(int brett, Feld square)
    {
        Brett = brett;
        Square = square;
    }

    /// <summary>
    /// The text is a file letter and then a rank digit. Subtracting '1' maps "1" to the first rank
    /// and "0" to -1, which is how B0 gets Reihe -1.
    /// </summary>
    public LevelCoords(int brett, string square) : this(brett, new Feld(Feld.ToLinie(square[0]), (Reihe)(square[1] - '1')))
    {
    }

    /// <summary>
    /// Everything before the last two characters is the board number, so "12C3" gives board 12 and
    /// square "C3".
    /// </summary>
    public LevelCoords(string s) : this(s[..^2].ToInt(), s[^2..])
    {
    }

    public int Brett { get; }
    public Feld Square { get; private set; }
    public VAPointI FileRank => new((int)Square.Linie, (int)Square.Reihe);

    public void Add(VAPointI v) => Square = new Feld(Square.Linie + v.X, Square.Reihe + v.Y);

    public override string ToString() => Brett + Square.ToString();

    public bool Equals(LevelCoords other) => other is not null && other.Brett == Brett && other.Square == Square;
    public override bool Equals(object obj) => Equals(obj as LevelCoords);
    public override int GetHashCode() => HashCode.Combine(Brett, Square);
    public static bool operator ==(LevelCoords a, LevelCoords b) => a?.Equals(b) ?? b is null;
    public static bool operator !=(LevelCoords a, LevelCoords b) => !(a == b);
}
