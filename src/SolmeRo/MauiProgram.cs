using Microsoft.Maui.Storage;
using Models;
using Newtonsoft.Json;
using SolmeRo.Components;

namespace SolmeRo;

/// <summary>
/// Start of the program and the values the pages share. The MAUI host cannot run here: ASP.NET
/// Core's Blazor with interactive server rendering runs the same components in a browser.
/// </summary>
public static class MauiProgram
{
    public static string RESTUrl { get; set; } = string.Empty;
    public static string Version { get; set; } = typeof(MauiProgram).Assembly.GetName().Version?.ToString(3) ?? string.Empty;
    public static string UserName { get; set; } = string.Empty;
    public static string UserRole { get; set; } = string.Empty;
    public static string UserToken { get; set; } = string.Empty;
    public static string Codice { get; set; } = string.Empty;
    public static string AgenteAndIntervalloDateFilter { get; set; } = string.Empty;

    public static void Main(string[] args)
    {
        // The address saved by Impostazioni Dati; a new one takes effect at the next start.
        var settings = Path.Combine(FileSystem.AppDataDirectory, "apisettings.json");
        if (File.Exists(settings))
            RESTUrl = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(settings))?.RESTUrl ?? string.Empty;

        var builder = WebApplication.CreateBuilder(args);
        // Serves the framework's and the stand-ins' static files when started from the build output.
        builder.WebHost.UseStaticWebAssets();
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        builder.Services.AddScoped(_ => new HttpClient { BaseAddress = Uri.TryCreate(RESTUrl, UriKind.Absolute, out var uri) ? uri : null });

        var app = builder.Build();
        app.UseAntiforgery();
        app.MapStaticAssets();
        app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
        app.Run();
    }
}
