/*
 * Tests login and user administration by rendering pages with bUnit and filling in their forms.
 * Results are checked three ways: in the rendered markup, in the static session fields on
 * MauiProgram, and in users read back from api/Account. Rendering, form filling, waiting and Get
 * come from DataServiceContext. UsersAreListedAddedEditedAndDeleted runs add, edit, login as the
 * new user and delete as one chain, so each step relies on the data the previous step left behind.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using SolmeRo.Components.Pages.Public;
using SolmeRo.Components.Pages.Reserved;
using SolmeRo.Components.Pages.Reserved.ImpostazioniForms;
using Xunit;

namespace SolmeRo.Tests;

public class AccountTests : DataServiceContext
{
    /// <summary>
    /// Fills the two named inputs and submits the form. The page is returned so callers can wait
    /// for its error text, and they poll because the navigation that follows is asynchronous.
    /// </summary>
    private IRenderedComponent<Login> LogInThroughPage(string userName, string password)
    {
        var page = Render<Login>();
        page.Set("input[name=UserName]", userName);
        page.Set("input[name=Password]", password);
        page.SubmitForm();
        return page;
    }

    [Fact]
    public void AdministratorLogsInAndIsGreetedInTheReservedArea()
    {
        LogInThroughPage("admin", "admin");

        Eventually(() => Uri.EndsWith("/reserved"));
        Assert.Equal(("admin", "U"), (MauiProgram.UserName, MauiProgram.UserRole));
        Assert.False(string.IsNullOrEmpty(MauiProgram.UserToken));
        Assert.Contains("Ciao admin", Render<Reserved>().Markup);
    }

    [Fact]
    public void WrongPasswordIsRefusedWithTheServiceMessage()
    {
        var page = LogInThroughPage("admin", "sbagliata");

        page.WaitForAssertion(() => Assert.Contains("Nome utente o password errati", page.Markup));
        // A refused login leaves UserToken as the empty string, not null.
        Assert.Equal(string.Empty, MauiProgram.UserToken);
    }

    [Fact]
    public void UsersAreListedAddedEditedAndDeleted()
    {
        LogIn();
        var users = Render<UtentiPage>();
        users.WaitForAssertion(() => Assert.Contains("Amministratore", users.Markup));

        // ParameterID "NEW|XXX" opens the form for a new user. "EDIT|mario" opens it for that user
        // name.
        var add = Render<AddEditUtentePage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.Set("input[name=UserName]", "mario");
        add.Set("input[name=Denominazione]", "Mario Rossi");
        // The role chosen here is the one the later login expects back as UserRole "A".
        add.Set("select", "A");
        add.Set("input[name=Codice]", "AG1");
        add.Set("input[type=date]", "2099-12-31");
        add.Set("input[name=Password]", "segreta");
        add.SubmitForm();
        Eventually(() => Uri.EndsWith("/utenti"));
        Assert.Equal("AG1", Get<User>("api/Account/mario").Codice);

        // Uri already ends with /utenti after the add. Leaving that page first makes the wait
        // below pass only once the edit form's own navigation has happened.
        Services.GetRequiredService<NavigationManager>().NavigateTo("addeditutente/EDIT|mario");
        var edit = Render<AddEditUtentePage>(p => p.Add(x => x.ParameterID, "EDIT|mario"));
        edit.WaitForAssertion(() => Assert.Equal("Mario Rossi", edit.Find("input[name=Denominazione]").GetAttribute("value")));
        edit.Set("input[name=Denominazione]", "Mario Bianchi");
        edit.Set("input[name=Password]", "segreta");
        edit.SubmitForm();
        Eventually(() => Uri.EndsWith("/utenti"));
        Assert.Equal("Mario Bianchi", Get<User>("api/Account/mario").Denominazione);

        // Clears the token so the wait below passes only after mario's login sets a new one.
        MauiProgram.UserToken = string.Empty;
        LogInThroughPage("mario", "segreta");
        Eventually(() => MauiProgram.UserToken != string.Empty);
        Assert.Equal(("mario", "A", "AG1"), (MauiProgram.UserName, MauiProgram.UserRole, MauiProgram.Codice));

        // Logs in again through the inherited helper, because the session now belongs to mario.
        LogIn();
        var list = Render<UtentiPage>();
        list.WaitForAssertion(() => Assert.Contains("Mario Bianchi", list.Markup));
        // The row's check box is changed inside InvokeAsync so the grid updates on the renderer's
        // dispatcher. Single fails if no row or more than one row mentions mario.
        list.InvokeAsync(() => list.FindAll("tr.e-row").Single(row => row.TextContent.Contains("mario")).QuerySelector("input.e-checkselect").Change(true)).Wait();
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.DoesNotContain("Mario Bianchi", list.Markup));
        Assert.DoesNotContain(Get<List<User>>("api/Account"), u => u.UserName == "mario");
    }

    [Fact]
    public void UserFormRefusesAnEmptyUserName()
    {
        LogIn();
        var add = Render<AddEditUtentePage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.Set("input[name=Denominazione]", "Senza nome");
        add.SubmitForm();

        add.WaitForAssertion(() => Assert.Contains("Lo UserName non deve essere vuoto", add.Markup));
        // Assert.Single holds only if the store still has just its one starting account, so the
        // refused form saved nothing.
        Assert.Single(Get<List<User>>("api/Account"));
    }
}
