// Stand-in for the separate data API service that the SolmeRo pages call; records are kept in
// memory while it runs. Start: dotnet run --project stubs/DataApi --urls http://127.0.0.1:5080
using System.Net.Http.Headers;
using DataApi;

var builder = WebApplication.CreateBuilder(args);
var store = new Store();
var sessions = new Sessions();
builder.Services.AddSingleton(store);
builder.Services.AddSingleton(sessions);

var app = builder.Build();

// Every api route except the login wants "Authorization: bearer <token>" with a token issued by
// the login; a malformed filter (a date that is not yyyy-MM-dd, missing parts) is answered 400.
app.Use(async (context, next) =>
{
    var path = context.Request.Path;
    var open = path.Equals("/api/Account/Login", StringComparison.OrdinalIgnoreCase);
    if (path.StartsWithSegments("/api", StringComparison.OrdinalIgnoreCase) && !open
        && !(AuthenticationHeaderValue.TryParse(context.Request.Headers.Authorization, out var auth)
             && auth.Scheme.Equals("bearer", StringComparison.OrdinalIgnoreCase)
             && sessions.IsValid(auth.Parameter)))
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        context.Response.ContentType = "text/plain; charset=utf-8";
        await context.Response.WriteAsync("Accesso non autorizzato: eseguire il login");
        return;
    }
    try { await next(); }
    catch (Exception e) when (e is FormatException or IndexOutOfRangeException && !context.Response.HasStarted)
    {
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        context.Response.ContentType = "text/plain; charset=utf-8";
        await context.Response.WriteAsync("Parametri non validi");
    }
});

app.MapAccount(store, sessions);
app.MapTabelle(store);
app.MapAnagrafiche(store);
app.MapDocumenti(store);
app.MapReports(store);
app.MapComputing(store);
app.MapZippy(store);

app.Run();

public partial class Program { }
