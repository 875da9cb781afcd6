// Stand-in for Android's asset manager (Platform.AppContext.Assets.List exists only on Android):
// it lists the packaged files of Resources/Raw/<dir>.
using Microsoft.Maui.ApplicationModel;

namespace MauiShared
{
    internal static class PlatformAssets
    {
        extension(Platform)
        {
            public static PlatformAssetsContext AppContext => new();
        }
    }

    internal class PlatformAssetsContext
    {
        public PlatformAssetsContext Assets => this;

        public string[] List(string dir)
        {
            var full = Path.Combine(Microsoft.Maui.Storage.FileSystem.RawDirectory, dir);
            return Directory.Exists(full) ? Directory.GetFiles(full).Select(Path.GetFileName).ToArray() : [];
        }
    }
}
