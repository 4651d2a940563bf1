// Stand-in for the MAUI storage API (Microsoft.Maui.Storage.FileSystem): only the app data folder
// that the pages read, placed under the user's local application data.
namespace Microsoft.Maui.Storage;

public static class FileSystem
{
    public static string AppDataDirectory
    {
        get
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SolmeRo");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
