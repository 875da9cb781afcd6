using ChessBasis;

namespace MauiApp1;

/// <summary>
/// What a board square holds: its square, which moves with the tag when the board turns, and the
/// colour of the piece on it (null: empty).
/// </summary>
class FeldTag {
    public FeldTag(Feld feld) => Feld = feld;

    public Feld Feld { get; }
    public Player? PieceColor { get; set; }
}

enum SelType { None = 0, Good, Bad, Help }
