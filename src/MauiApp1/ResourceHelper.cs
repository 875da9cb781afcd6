/*
 * Looks up a resource key in a visual element's dictionary and then upward through its parents,
 * stopping after the first page, and finally in the application's resources. It returns null when
 * nothing matches. The typed helpers cast the result, giving null for a missing key or a wrong
 * type.
 */
using ChessKnocker;

namespace MauiApp1;

public static class ResourceHelper {
    public static object FindResource(this VisualElement o, string key) {
        while (o != null) {
            if (o.Resources.TryGetValue(key, out object resource)) {
                return resource;
            }
            if (o is Page) break;
            var iElem = o as IElement;
            if (iElem != null) o = iElem.Parent as VisualElement;
        }
        if (Application.Current.Resources.TryGetValue(key, out object r)) {
            return r;
        } else {
            return null;
        }
    }

    public static Style FindStyle(this VisualElement o, string key) => FindResource(o, key) as Style;

    public static Color FindColor(this VisualElement o, string key) => FindResource(o, key) as Color;

    /// <summary>
    /// Tries the stripped name, then the name from Strings.Get for "DE", then
    /// BoardLevelDefaultColor; for example "Mate in 2?" becomes BoardLevelMatein2Color.
    /// </summary>
    public static Color FindColorForExerciseType(this VisualElement o, string exerciseType) {
        exerciseType = exerciseType.Replace(" ", "").Replace("?", "");
        string name = $"BoardLevel{exerciseType}Color";
        Color c = FindResource(o, name) as Color;
        if (c == null) {
            name = $"BoardLevel{Strings.Get("DE", exerciseType)}Color";
            c = FindResource(o, name) as Color;
        }
        if (c == null) {
            name = "BoardLevelDefaultColor";
            c = FindResource(o, name) as Color;
        }
        return c;
    }
}
