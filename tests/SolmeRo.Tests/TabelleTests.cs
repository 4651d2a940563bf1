/*
 * Tests the list and add/edit pages of five lookup tables by rendering them with bUnit and
 * checking what was saved through the HTTP API. RecordPageTests holds the shared user steps. They
 * seed a record by POST, render a form at its route with a "MODE|key" parameter, fill in named
 * inputs and submit, open a row by double-click, and remove a checked row after confirming. Each
 * CRUD test seeds one record through the API, adds a second through the form, and edits it. On the
 * list it then opens the seeded record and deletes the second, ending with only the seeded code.
 * Each empty-code test expects the page's validation text and an empty table.
 */
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using SolmeRo.Components.Pages.Reserved.TabelleForms.Banche;
using SolmeRo.Components.Pages.Reserved.TabelleForms.CategorieClienti;
using SolmeRo.Components.Pages.Reserved.TabelleForms.CausaliMagazzino;
using SolmeRo.Components.Pages.Reserved.TabelleForms.CondizioniPagamento;
using SolmeRo.Components.Pages.Reserved.TabelleForms.GruppiAgenti;
using Xunit;

namespace SolmeRo.Tests;

/// <summary>The steps a user takes on a list page and its add/edit form.</summary>
public abstract class RecordPageTests : DataServiceContext
{
    /// <summary>
    /// Blocks until the POST finishes and throws on a non-success status, so the seeded record
    /// exists before any page is rendered.
    /// </summary>
    protected void Post(string route, object body) =>
        Task.Run(async () => (await Api.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode()).Wait();

    /// <summary>The form at its route (so that going back to the list is a new navigation), once loaded.</summary>
    protected IRenderedComponent<T> Form<T>(string route, string parameter) where T : IComponent
    {
        // Navigating first makes the current URI the form route, so the later move to the list is
        // a visible URI change that Save can wait for.
        Services.GetRequiredService<NavigationManager>().NavigateTo($"{route}/{parameter}");
        // Builds the selector p => p.ParameterID at run time because T is only known as
        // IComponent. Every form page used here must have a string ParameterID property, or
        // Expression.Property throws. For example, Form<AddEditBancaPage>("addeditbanca",
        // "EDIT|B2") renders the page with ParameterID = "EDIT|B2".
        var component = System.Linq.Expressions.Expression.Parameter(typeof(T));
        var selector = System.Linq.Expressions.Expression.Lambda<Func<T, string>>(System.Linq.Expressions.Expression.Property(component, "ParameterID"), component);
        var form = Render<T>(p => p.Add(selector, parameter));
        form.WaitForElement("form");
        return form;
    }

    /// <summary>Fills the named fields and presses Registra; waits until the page goes to the list.</summary>
    protected void Save<T>(IRenderedComponent<T> form, string list, params (string Name, string Value)[] fields) where T : IComponent
    {
        // Only the listed inputs are touched, and inputs that are not named keep what the form
        // loaded. The edit steps set just Descrizione and leave the loaded Codice as it was.
        foreach (var (name, value) in fields) form.Set($"input[name={name}]", value);
        form.SubmitForm();
        // A submit that stays on the form never meets this condition, so Save fits only submits
        // that are expected to succeed.
        Eventually(() => Uri.EndsWith("/" + list));
    }

    /// <summary>Waits until the field shows the value (forms load their record after the first render).</summary>
    protected static void HasValue<T>(IRenderedComponent<T> form, string name, string value) where T : IComponent =>
        form.WaitForAssertion(() => Assert.Equal(value, form.Find($"input[name={name}]").GetAttribute("value")));

    /// <summary>Double-clicks the row with the text and waits for the form it opens.</summary>
    protected void Open<T>(IRenderedComponent<T> list, string text, string route) where T : IComponent
    {
        // Single throws unless exactly one row contains the text, so each test's row texts must
        // not be substrings of one another. The double-click runs on the renderer's dispatcher
        // through InvokeAsync.
        list.InvokeAsync(() => list.FindAll("tr.e-row").Single(r => r.TextContent.Contains(text)).DoubleClick()).Wait();
        // The URI is unescaped because the pipe in a parameter such as "EDIT|B1" may appear
        // percent-encoded.
        Eventually(() => System.Uri.UnescapeDataString(Uri).EndsWith(route));
    }

    /// <summary>Checks the row with the text, presses Rimuovi and confirms; waits until the row is gone.</summary>
    protected void Remove<T>(IRenderedComponent<T> list, string text) where T : IComponent
    {
        // Selection is made by raising a change event on the row's checkbox, which has to happen
        // before Rimuovi is pressed.
        list.InvokeAsync(() => list.FindAll("tr.e-row").Single(r => r.TextContent.Contains(text)).QuerySelector("input.e-checkselect").Change(true)).Wait();
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        // The text is checked against the whole markup, so it must not appear anywhere else on the
        // page once the row is gone.
        list.WaitForAssertion(() => Assert.DoesNotContain(text, list.Markup));
    }

    /// <summary>
    /// Waits until every text appears anywhere in the list's markup, since the rows arrive after
    /// the first render.
    /// </summary>
    protected static void ShowsAll<T>(IRenderedComponent<T> list, params string[] texts) where T : IComponent =>
        list.WaitForAssertion(() => Assert.All(texts, t => Assert.Contains(t, list.Markup)));
}

public class TabelleTests : RecordPageTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts logged in.
    /// </summary>
    public TabelleTests() => LogIn();

    [Fact]
    public void BanksAreListedAddedEditedAndDeleted()
    {
        // Seeds B1 through the API so the list holds a record that the form did not create.
        Post("api/Banche", new Banca { Codice = "B1", Descrizione = "Banca Uno", ABI = "01000", CAB = "02000" });
        // "NEW|XXX" opens the form in add mode. The key after the pipe is a placeholder that the
        // entered Codice replaces.
        Save(Form<AddEditBancaPage>("addeditbanca", "NEW|XXX"), "banche",
            ("Codice", "B2"), ("Descrizione", "Banca Due"), ("ABI", "03000"), ("CAB", "04000"), ("Localita", "Pavia"));
        // Reads the record back to confirm that a field beyond the code and description was
        // stored.
        Assert.Equal("Pavia", Get<Banca>("api/Banche/B2").Localita);

        // HasValue waits until the record has loaded, so the new description is typed over the
        // loaded value rather than before it arrives.
        var edit = Form<AddEditBancaPage>("addeditbanca", "EDIT|B2");
        HasValue(edit, "Descrizione", "Banca Due");
        Save(edit, "banche", ("Descrizione", "Banca Seconda"));
        Assert.Equal("Banca Seconda", Get<Banca>("api/Banche/B2").Descrizione);

        // The list is rendered after both records exist, so it loads B1 and the edited B2.
        var list = Render<BanchePage>();
        ShowsAll(list, "Banca Uno", "Banca Seconda");
        // Opening B1 only checks the navigation, and the same rendered list is still used for the
        // removal.
        Open(list, "Banca Uno", "addeditbanca/EDIT|B1");
        Remove(list, "Banca Seconda");
        // Only the seeded B1 must remain after the form's record is deleted.
        Assert.Equal(["B1"], Get<List<Banca>>("api/Banche").Select(b => b.Codice));
    }

    [Fact]
    public void BankFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditBancaPage>("addeditbanca", "NEW|XXX");
        add.Set("input[name=Descrizione]", "Senza codice");
        add.SubmitForm();
        // The expected message must match this page's exact wording, since the pages differ in the
        // case of "codice".
        add.WaitForAssertion(() => Assert.Contains("Il codice non deve essere vuoto", add.Markup));
        // Confirms that the refused submit did not store a record.
        Assert.Empty(Get<List<Banca>>("api/Banche"));
    }

    [Fact]
    public void CustomerCategoriesAreListedAddedEditedAndDeleted()
    {
        Post("api/CategorieClienti", new CategoriaClienti { Codice = "BAR", Descrizione = "Bar" });
        Save(Form<AddEditCategoriaClientiPage>("addeditcategoriaclienti", "NEW|XXX"), "categorieclienti",
            ("Codice", "RIS"), ("Descrizione", "Ristoranti"));

        var edit = Form<AddEditCategoriaClientiPage>("addeditcategoriaclienti", "EDIT|RIS");
        HasValue(edit, "Descrizione", "Ristoranti");
        Save(edit, "categorieclienti", ("Descrizione", "Ristorazione"));
        Assert.Equal("Ristorazione", Get<CategoriaClienti>("api/CategorieClienti/RIS").Descrizione);

        var list = Render<CategorieClientiPage>();
        ShowsAll(list, "Bar", "Ristorazione");
        Open(list, "Bar", "addeditcategoriaclienti/EDIT|BAR");
        Remove(list, "Ristorazione");
        Assert.Equal(["BAR"], Get<List<CategoriaClienti>>("api/CategorieClienti").Select(c => c.Codice));
    }

    [Fact]
    public void CustomerCategoryFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditCategoriaClientiPage>("addeditcategoriaclienti", "NEW|XXX");
        add.Set("input[name=Descrizione]", "Senza codice");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il Codice non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<CategoriaClienti>>("api/CategorieClienti"));
    }

    [Fact]
    public void StockReasonsAreListedAddedEditedAndDeleted()
    {
        Post("api/CausaliMagazzino", new CausaleMagazzino { Codice = "CAR", Descrizione = "Carico", Tipo = "E" });
        var add = Form<AddEditCausaliMagazzinoPage>("addeditcausalemagazzino", "NEW|XXX");
        // Picks the U radio option, which the API read-back below expects as Tipo.
        add.Set("input[type=radio][value=U]", "U");
        Save(add, "causalimagazzino", ("Codice", "SCA"), ("Descrizione", "Scarico"));
        Assert.Equal("U", Get<CausaleMagazzino>("api/CausaliMagazzino/SCA").Tipo);

        var edit = Form<AddEditCausaliMagazzinoPage>("addeditcausalemagazzino", "EDIT|SCA");
        HasValue(edit, "Descrizione", "Scarico");
        Save(edit, "causalimagazzino", ("Descrizione", "Scarico merce"));
        Assert.Equal("Scarico merce", Get<CausaleMagazzino>("api/CausaliMagazzino/SCA").Descrizione);

        var list = Render<CausaliMagazzinoPage>();
        ShowsAll(list, "Carico", "Scarico merce");
        Open(list, "Carico", "addeditCausaleMagazzino/EDIT|CAR");
        Remove(list, "Scarico merce");
        Assert.Equal(["CAR"], Get<List<CausaleMagazzino>>("api/CausaliMagazzino").Select(c => c.Codice));
    }

    [Fact]
    public void StockReasonFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditCausaliMagazzinoPage>("addeditcausalemagazzino", "NEW|XXX");
        add.Set("input[name=Descrizione]", "Senza codice");
        add.Set("input[type=radio][value=E]", "E");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il Codice non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<CausaleMagazzino>>("api/CausaliMagazzino"));
    }

    [Fact]
    public void PaymentTermsAreListedAddedEditedAndDeleted()
    {
        Post("api/CondizioniPagamento", new CondizionePagamento { Codice = "RD", Descrizione = "Rimessa diretta", Tipo = "R", FineMese = "N", IVAPrimaScadenza = "N" });
        var add = Form<AddEditCondizionePagamentoPage>("addeditcondizionepagamento", "NEW|XXX");
        // The assertion below expects these inputs to give Tipo "B", FineMese "S" (options3) and
        // IVAPrimaScadenza "N" (options6).
        add.Set("input[type=radio][value=B]", "B");
        add.Set("input[name=options3]", "S");
        add.Set("input[name=options6]", "N");
        // The texts "30" and "60" must come back as the integer days GGScad1 and GGScad2.
        add.Set("input[placeholder='GG Scad. 1']", "30");
        add.Set("input[placeholder='GG Scad. 2']", "60");
        Save(add, "condizionipagamento", ("Codice", "RB3060"), ("Descrizione", "Ri.Ba. 30/60 FM"));
        var saved = Get<CondizionePagamento>("api/CondizioniPagamento/RB3060");
        // Comparing one tuple checks all five stored values in a single assertion.
        Assert.Equal(("B", "S", "N", 30, 60), (saved.Tipo, saved.FineMese, saved.IVAPrimaScadenza, saved.GGScad1, saved.GGScad2));

        var edit = Form<AddEditCondizionePagamentoPage>("addeditcondizionepagamento", "EDIT|RB3060");
        HasValue(edit, "Descrizione", "Ri.Ba. 30/60 FM");
        Save(edit, "condizionipagamento", ("Descrizione", "Riba 30/60 fine mese"));
        Assert.Equal("Riba 30/60 fine mese", Get<CondizionePagamento>("api/CondizioniPagamento/RB3060").Descrizione);

        var list = Render<CondizioniPagamentoPage>();
        ShowsAll(list, "Rimessa diretta", "Riba 30/60 fine mese");
        Open(list, "Rimessa diretta", "addeditcondizionepagamento/EDIT|RD");
        Remove(list, "Riba 30/60 fine mese");
        Assert.Equal(["RD"], Get<List<CondizionePagamento>>("api/CondizioniPagamento").Select(c => c.Codice));
    }

    [Fact]
    public void PaymentTermFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditCondizionePagamentoPage>("addeditcondizionepagamento", "NEW|XXX");
        add.Set("input[name=Descrizione]", "Senza codice");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il codice non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<CondizionePagamento>>("api/CondizioniPagamento"));
    }

    [Fact]
    public void AgentGroupsAreListedAddedEditedAndDeleted()
    {
        // Generic data rows share one endpoint and are told apart by Tabella. The FasceOrarie row
        // lets the test show that the list keeps only GruppiAgenti rows.
        Post("api/DatiGenerici", new DatoGenerico { Tabella = "GruppiAgenti", Codice = "NORD", Descrizione = "Zona nord" });
        Post("api/DatiGenerici", new DatoGenerico { Tabella = "FasceOrarie", Codice = "MATT", Descrizione = "Mattina" });
        // Generic-table forms take three parts, MODE|Tabella|key.
        Save(Form<AddEditGruppoAgentePage>("addeditgruppoagente", "NEW|GruppiAgenti|XXX"), "gruppiagenti",
            ("Codice", "SUD"), ("Descrizione", "Zona sud"));
        Assert.Equal("Zona sud", Get<DatoGenerico>("api/DatiGenerici/GruppiAgenti/SUD").Descrizione);

        var edit = Form<AddEditGruppoAgentePage>("addeditgruppoagente", "EDIT|GruppiAgenti|SUD");
        HasValue(edit, "Descrizione", "Zona sud");
        Save(edit, "gruppiagenti", ("Descrizione", "Zona meridionale"));
        Assert.Equal("Zona meridionale", Get<DatoGenerico>("api/DatiGenerici/GruppiAgenti/SUD").Descrizione);

        var list = Render<GruppiAgentiPage>();
        ShowsAll(list, "Zona nord", "Zona meridionale");
        // The row from another table must not appear in the list.
        Assert.DoesNotContain("Mattina", list.Markup);
        Open(list, "Zona nord", "addeditgruppoagente/EDIT|GruppiAgenti|NORD");
        Remove(list, "Zona meridionale");
        // Reads only the GruppiAgenti rows, so the FasceOrarie row does not count here.
        Assert.Equal(["NORD"], Get<List<DatoGenerico>>("api/DatiGenerici/GruppiAgenti").Select(d => d.Codice));
    }

    [Fact]
    public void AgentGroupFormRefusesAnEmptyCode()
    {
        var add = Form<AddEditGruppoAgentePage>("addeditgruppoagente", "NEW|GruppiAgenti|XXX");
        add.Set("input[name=Descrizione]", "Senza codice");
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Il Codice non deve essere vuoto", add.Markup));
        Assert.Empty(Get<List<DatoGenerico>>("api/DatiGenerici/GruppiAgenti"));
    }
}
