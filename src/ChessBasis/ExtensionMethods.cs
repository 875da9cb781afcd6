/*
 * Checks whether a flags value contains every bit of another.
 */
namespace ChessBasis {
internal static class ExtensionMethods {
  public static bool Contains(this PawnMoveType moveType1, PawnMoveType moveType2) {
    return ((moveType1 & moveType2) == moveType2);
  }
}
}
