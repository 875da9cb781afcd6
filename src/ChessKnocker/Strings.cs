/*
 * Translates UI texts and exercise-type names. Get returns the German text only when the language
 * is "DE" and the key is in the table. Otherwise it returns the key itself, so English texts serve
 * as their own keys.
 */
namespace ChessKnocker;

/// <summary>
/// The app's texts and the German names of exercise types; a key without a translation is its own
/// text.
/// </summary>
internal static class Strings
{
    private static readonly Dictionary<string, string> de = new()
    {
        ["Ok"] = "Ok",
        ["Don't show this information again."] = "Diese Information nicht mehr zeigen.",
        ["Points"] = "Punkte",
        ["Level solved"] = "Level gelöst",
        ["Level not solved"] = "Level nicht gelöst",
        ["Bonus"] = "Bonus",
        ["White to move"] = "Weiß am Zug",
        ["Play a game"] = "Partie spielen",
        ["Won"] = "Gewonnen",
        ["Lost"] = "Verloren",
        ["Draw"] = "Remis",
        ["Black to move"] = "Schwarz am Zug",
        ["KnightFork"] = "Springergabel",
        ["BishopFork"] = "Läufergabel",
        ["RookFork"] = "Turmgabel",
        ["QueenFork"] = "Damengabel",
        ["PawnFork"] = "Bauerngabel",
        ["Fork"] = "Gabel",
        ["Pin"] = "Fesselung",
        ["Skewer"] = "Spieß",
        ["HangingPiece"] = "HängendeFigur",
        ["MateIn1"] = "Mattin1",
        ["Endgame"] = "Endspiel",
        ["Opening"] = "Eröffnung",
    };

    /// <summary>
    /// The language compare is exact and case-sensitive, so "de" gets the key back.
    /// </summary>
    public static string Get(string language, string key)
        => language == "DE" && de.TryGetValue(key, out var text) ? text : key;
}
