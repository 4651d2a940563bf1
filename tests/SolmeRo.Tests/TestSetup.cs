using Xunit;

// The pages share MauiProgram's static values and the app data folder: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeRo.Tests;

/// <summary>Points the app data folder (FileSystem.AppDataDirectory) at a fresh temporary folder.</summary>
public static class TestFolders
{
    public static string UseFreshAppData()
    {
        var root = Path.Combine(Path.GetTempPath(), "solmero-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        return Microsoft.Maui.Storage.FileSystem.AppDataDirectory;
    }
}
