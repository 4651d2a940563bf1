/*
 * Checks the data-service address page. A typed address is stored both in MauiProgram.RESTUrl and
 * as JSON in apisettings.json in a fresh app-data folder. An empty address is refused with a
 * message, and nothing is stored.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SolmeRo.Components.Pages.Public;
using Xunit;

namespace SolmeRo.Tests;

public class ImpostazioniDatiTests : BunitContext
{
    private readonly string settingsFile;

    public ImpostazioniDatiTests()
    {
        settingsFile = Path.Combine(TestFolders.UseFreshAppData(), "apisettings.json");
        Services.AddSingleton(new HttpClient());
        JSInterop.Mode = JSRuntimeMode.Loose;
        // RESTUrl is static and shared by every test, so it is cleared before each one.
        MauiProgram.RESTUrl = string.Empty;
    }

    [Fact]
    public void SavesTypedAddress()
    {
        var page = Render<ImpostazioniDati>();
        page.WaitForElement("input[name=RESTUrl]");
        page.Set("input[name=RESTUrl]", "http://127.0.0.1:5080");
        page.SubmitForm();

        page.WaitForAssertion(() => Assert.Contains("Aggiornamento eseguito con successo", page.Markup));
        Assert.Equal("http://127.0.0.1:5080", MauiProgram.RESTUrl);
        Assert.Contains("\"RESTUrl\":\"http://127.0.0.1:5080\"", File.ReadAllText(settingsFile));
    }

    [Fact]
    public void RefusesEmptyAddress()
    {
        var page = Render<ImpostazioniDati>();
        page.WaitForElement("input[name=RESTUrl]");
        page.SubmitForm();

        page.WaitForAssertion(() => Assert.Contains("Deve essere impostato un indirizzo valido per il servizio Dati", page.Markup));
        Assert.Equal(string.Empty, MauiProgram.RESTUrl);
        // The settings file still reads as empty, so the refused form wrote nothing to it.
        Assert.Equal(string.Empty, File.ReadAllText(settingsFile));
    }
}
