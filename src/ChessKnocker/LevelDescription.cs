using MauiApp1;
using WelmeTor;

namespace ChessKnocker;

/// <summary>
/// What a level square of the board shows: the first letters of the level's name, in the colour
/// of its exercise type.
/// </summary>
internal class LevelDescription
{
    public string Abbrev { get; private init; }
    public double FontSizeByFeldSize { get; private init; }
    public string FontFamily { get; private init; }
    public Color TextColor { get; private init; }
    public Color Color { get; private init; }

    public static LevelDescription Get(string name, VisualElement any) => new()
    {
        Abbrev = string.Concat(name.SplitToWords().Select(w => w[..Math.Min(3, w.Length)])),
        FontSizeByFeldSize = 0.45,
        TextColor = Colors.Black,
        Color = any.FindColorForExerciseType(name),
    };
}

/// <summary>
/// The colours of the board and of dialogs, from the app's colour resources.
/// </summary>
internal class BoardStyle
{
    public Color SquareColorLight => Find("LightFeldBackground");
    public Color LevelbrettColor => Find("Gray100");
    public Color DialogBackgroundColor => Find("LabelBgColorLightMode");
    public Color DialogEdgeColor => Find("ButtonBgColorLightMode");

    private static Color Find(string key) => Application.Current.Resources.TryGetValue(key, out var c) ? (Color)c : null;
}

/// <summary>
/// The styles that train one kind of fork.
/// </summary>
internal class GabelAppStyle : AppStyle
{
    public GabelAppStyle(string name, string kürzel, string dirPrefix, Flags flags) : base(name, kürzel, dirPrefix, flags)
    {
    }
}
