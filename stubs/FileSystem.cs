// Stand-in for the phone's storage (MAUI Essentials' FileSystem throws on plain net10.0): app data
// lives in the folder that MMSS_APP_DATA names (default: "Mmss" under the user's local application
// data), app-package files are read from the Resources/Raw copy beside the assembly.
namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("MMSS_APP_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Mmss");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string RawDirectory => Path.Combine(AppContext.BaseDirectory, "Resources", "Raw");

        public static Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(RawDirectory, filename)));

        public static Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(RawDirectory, filename)));
    }
}
