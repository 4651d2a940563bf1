using System.Net.Http.Headers;
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Xunit;

namespace SolmeRo.Tests;

/// <summary>
/// A page test joined to the data service as the program joins them: the page's HttpClient talks
/// to an in-memory instance of stubs/DataApi; Api is the same service for the test's own checks.
/// </summary>
public abstract class DataServiceContext : BunitContext
{
    protected readonly WebApplicationFactory<Program> DataService = new();
    protected readonly HttpClient Api;

    protected DataServiceContext()
    {
        // A first call to the service starts it and compiles its code: more than bUnit's default wait.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        TestFolders.UseFreshAppData();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Api = DataService.CreateClient();
        Services.AddSingleton(DataService.CreateClient());
        MauiProgram.UserName = MauiProgram.UserRole = MauiProgram.UserToken = MauiProgram.Codice = string.Empty;
    }

    /// <summary>Logs in through the service, as the Login page does, and keeps the answer where the pages read it.</summary>
    protected void LogIn(string userName = "admin", string password = "admin")
    {
        var user = Task.Run(async () => await (await Api.PostAsJsonAsync("api/Account/Login", new User { UserName = userName, Password = password }))
            .EnsureSuccessStatusCode().Content.ReadFromJsonAsync<User>()).Result;
        (MauiProgram.UserName, MauiProgram.UserRole, MauiProgram.UserToken, MauiProgram.Codice) = (user.UserName, user.Role, user.Token, user.Codice);
        Api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", user.Token);
    }

    /// <summary>Reads from the service off the renderer's thread, so a wait on a page can call it.</summary>
    protected T Get<T>(string route) => Task.Run(() => Api.GetFromJsonAsync<T>(route)).Result;

    /// <summary>Waits for what a page does after its last render, such as navigating away after a save.</summary>
    protected static void Eventually(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < until, "condition not met within 10 s");
            Thread.Sleep(50);
        }
    }

    protected string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    protected override void Dispose(bool disposing)
    {
        if (disposing) DataService.Dispose();
        base.Dispose(disposing);
    }
}

/// <summary>
/// Finds and acts on an element in one step on the renderer's thread, so a render that the page
/// starts by itself after loading cannot come in between.
/// </summary>
public static class PageActions
{
    public static void Set<T>(this IRenderedComponent<T> page, string selector, object value) where T : IComponent
        => page.InvokeAsync(() => page.Find(selector).Change(value)).GetAwaiter().GetResult();

    public static void Press<T>(this IRenderedComponent<T> page, string selector) where T : IComponent
        => page.InvokeAsync(() => page.Find(selector).Click()).GetAwaiter().GetResult();

    public static void PressButton<T>(this IRenderedComponent<T> page, string text) where T : IComponent
        => page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == text).Click()).GetAwaiter().GetResult();

    public static void SubmitForm<T>(this IRenderedComponent<T> page) where T : IComponent
        => page.InvokeAsync(() => page.Find("form").Submit()).GetAwaiter().GetResult();
}
