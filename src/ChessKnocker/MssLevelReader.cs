/*
 * Loads a level from its file under the app data directory. It first reads the level's info block
 * through a NullMssLevel to learn its "typ", then builds a puzzle level from the same file.
 */
using System.Diagnostics;
using WelmeTor;

namespace ChessKnocker;

internal static class MssLevelReader
{
    public static IMssLevel? Read(LevelCoords lc, MssLevelProvider levelProvider)
    {
        IMssLevel? res = null;
        try
        {
            string fileName = GetFullTargetPathForLevel(lc);
            var diss = ReadArgs(lc);
            if (diss != null)
            {
                var typ = diss["typ"];
                // Both accepted typ values load through PzlMssLevel.FromFile. Any other typ, a
                // null info block, or an exception leaves the result null.
                if (typ == "simplestPzl")
                    res = PzlMssLevel.FromFile(fileName, levelProvider, lc);
                else if (typ == "welrelorPzl")
                    res = PzlMssLevel.FromFile(fileName, levelProvider, lc);
            }
        }
        catch (Exception ex)
        {
            ExLogger.Instance.LogException(ex);
        }

        return res;
    }

    public static Diss? ReadArgs(LevelCoords lc)
    {
        // A NullMssLevel with no provider or coordinates is only used to parse the file and return
        // its info, without creating a playable level.
        var nullLevel = new NullMssLevel(null, null, null);

        nullLevel.Read(GetFullTargetPathForLevel(lc));

        return nullLevel.GetLevelInfo();
    }

    public static string TargetBaseDir => FileSystem.AppDataDirectory;

    [DebuggerStepThrough]
    public static string GetFullTargetDirForBrett(int brettNum) => Path.Combine(TargetBaseDir, AppStyle.Current.DirPrefix + brettNum);

    [DebuggerStepThrough]
    public static string GetFullTargetPathForLevel(LevelCoords lc) =>
        Path.Combine(GetFullTargetDirForBrett(lc.Brett), lc.Square + ".lvl");
}
