namespace ChessBasis;

public enum Player { White, Black }

public enum Linie { A, B, C, D, E, F, G, H }

/// <summary>
/// Zero-based; a level square of rank 0 (B0) has the unnamed value -1.
/// </summary>
public enum Reihe { First, Second, Third, Fourth, Fifth, Sixth, Seventh, Eighth }

/// <summary>
/// Stored in the game database: new values go at the end.
/// </summary>
public enum GameState { Normal, WhiteInCheck, BlackInCheck, WhiteCheckmated, BlackCheckmated, Stalemate, WhiteFlagged, BlackFlagged }

/// <summary>
/// Stored in the game database; None is the game with visible pieces.
/// </summary>
public enum BlindTyp { None, QuarterBlind, HalfBlind, Blind, ThreeForthBlind }

public enum PawnPromotion { Knight, Bishop, Rook, Queen }

[Flags]
public enum PawnMoveType { None = 0, Single = 1, Double = 2, Capture = 4, EnPassant = 8, Promotion = 16 }
