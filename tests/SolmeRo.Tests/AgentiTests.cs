/*
 * Drives the agent pages of the Blazor app through bUnit against a live API client. Each test
 * seeds records over HTTP, operates the rendered list and form components by filling inputs,
 * ticking grid rows and pressing buttons, and then reads the same API back to confirm the outcome.
 * The tests cover agents, advances, monthly balances, stock recalculation and inventory counts,
 * plus the validation messages the forms show. Printing is checked through the saveAsFile JS
 * interop call the pages make, whose payload must decode to a PDF. Every test starts logged in,
 * with agents A1 and A2 already posted by the constructor.
 */
using System.Net.Http.Json;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti;
using Xunit;

namespace SolmeRo.Tests;

public class AgentiTests : DataServiceContext
{
    public AgentiTests()
    {
        // Logging in comes first; the two agents posted next are what the agent list counts build
        // on, since it must show exactly two rows before anything is added.
        LogIn();
        Post("api/Agenti", new Agente { Codice = "A1", RagioneSociale = "Rossi Mario" });
        Post("api/Agenti", new Agente { Codice = "A2", RagioneSociale = "Verdi Luca" });
    }

    /// <summary>
    /// Runs the POST on the thread pool and blocks until it ends. EnsureSuccessStatusCode throws on
    /// a non-success status and Wait rethrows it inside an AggregateException, so a rejected seed
    /// fails the test at once rather than leaving later assertions to fail on absent data.
    /// </summary>
    private void Post<T>(string route, T body) =>
        Task.Run(async () => (await Api.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode()).Wait();

    private void NavigateTo(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    /// <summary>The file saved last through saveAsFile must be the named PDF holding the given text.</summary>
    private void AssertPdfSaved(string fileName)
    {
        // Polls until some saveAsFile call names this file; the pages pass the file name as the
        // first argument and the base64 content as the second.
        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile" && (string)i.Arguments[0]! == fileName));
        // Takes the last matching call, so when the same file name is saved twice the newest
        // content is the one checked.
        var data = (string)JSInterop.Invocations.Last(i => i.Identifier == "saveAsFile" && (string)i.Arguments[0]! == fileName).Arguments[1]!;
        // Decodes the base64 payload and compares its first four characters with the "%PDF" header
        // that every PDF file begins with.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(data))[..4]);
    }

    /// <summary>
    /// Picks the first grid row the predicate accepts and ticks its selection box inside
    /// InvokeAsync, so the change runs on the renderer's dispatcher; First throws when no row
    /// matches, failing the test.
    /// </summary>
    private static void Check<T>(IRenderedComponent<T> page, Func<AngleSharp.Dom.IElement, bool> row) where T : IComponent =>
        page.InvokeAsync(() => page.FindAll("tr.e-row").First(row).QuerySelector("input.e-checkselect")!.Change(true)).Wait();

    [Fact]
    public void AgentsAreListedAddedEditedDeletedAndPrinted()
    {
        var list = Render<AgentiPage>();
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        Assert.Contains("Verdi Luca", list.Markup);

        // The NEW prefix of ParameterID opens the form for insertion, as EDIT|A3 below opens A3
        // for editing.
        var add = Render<AddEditAgentePage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.WaitForElement("input[name=Codice]");
        add.Set("input[name=Codice]", "A3");
        add.Set("input[name=RagioneSociale]", "Bianchi Anna");
        add.Set("input[name=Localita]", "Roma");
        add.SubmitForm();
        // Saving redirects to the list, so a URI ending in /agenti marks a finished save before
        // the API is read back.
        Eventually(() => Uri.EndsWith("/agenti"));
        Assert.Equal("Roma", Get<Agente>("api/Agenti/A3").Localita);

        // Without this move, the URI would still end in /agenti from the add, and the wait after
        // the edit would pass before the edit was saved.
        NavigateTo("addeditagente/EDIT|A3");
        var edit = Render<AddEditAgentePage>(p => p.Add(x => x.ParameterID, "EDIT|A3"));
        // The form loads A3 asynchronously, so the test waits until the name field shows the
        // stored value before overwriting it.
        edit.WaitForAssertion(() => Assert.Equal("Bianchi Anna", edit.Find("input[name=RagioneSociale]").GetAttribute("value")));
        edit.Set("input[name=RagioneSociale]", "Bianchi Anna Maria");
        edit.SubmitForm();
        Eventually(() => Uri.EndsWith("/agenti"));
        Assert.Equal("Bianchi Anna Maria", Get<Agente>("api/Agenti/A3").RagioneSociale);

        list = Render<AgentiPage>();
        // Three rows now: A1, A2 and the added A3.
        list.WaitForAssertion(() => Assert.Equal(3, list.FindAll("tr.e-row").Count));
        // Ticks the Verdi Luca row (A2), removes it after confirming with Si, and expects two rows
        // and a null from the API for A2.
        Check(list, r => r.TextContent.Contains("Verdi Luca"));
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        Assert.Null(Get<Agente>("api/Agenti/A2"));

        // Stampa saves the list as Agenti.pdf.
        list.Press("button[title=Stampa]");
        AssertPdfSaved("Agenti.pdf");

        // The two remaining agents are ticked for the E/C Sintetico report; the button title in
        // the selector ends with a space and must match as written, and OK confirms the dialog
        // before ECSintetico.pdf is saved.
        Check(list, r => r.TextContent.Contains("Rossi Mario"));
        Check(list, r => r.TextContent.Contains("Bianchi Anna Maria"));
        list.Press("button[title='E/C Sintetico ']");
        list.PressButton("OK");
        AssertPdfSaved("ECSintetico.pdf");
    }

    [Fact]
    public void AgentFormRefusesAnEmptyName()
    {
        var add = Render<AddEditAgentePage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.WaitForElement("input[name=Codice]");
        // Only the code is filled, so the name stays empty.
        add.Set("input[name=Codice]", "A9");
        add.SubmitForm();

        // The form must show its validation message, and the API must hold no A9, so the submit
        // never reached the store.
        add.WaitForAssertion(() => Assert.Contains("La ragione sociale non deve essere vuota", add.Markup));
        Assert.Null(Get<Agente>("api/Agenti/A9"));
    }
    /// <summary>
    /// Formats the date daysAgo days before today as yyyy-MM-dd, the form used both in page
    /// parameters and in API routes.
    /// </summary>
    private static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd");
    /// <summary>
    /// Period parameter shared by several tests: the code A1, then a 90-day window ending today. It
    /// is built once, when the class is first used.
    /// </summary>
    private static readonly string Period = "A1|" + Day(90) + "|" + Day(0);

    [Fact]
    public void AdvancesAreListedByPeriodAddedEditedAndDeleted()
    {
        // Only the A1 advance from ten days ago lies in Period. The 200-day-old one falls outside
        // the 90-day window and the third belongs to A2, hence the single row expected.
        Post("api/Anticipi", new Anticipo { CodiceAgente = "A1", DataAnticipo = DateTime.Today.AddDays(-10), Importo = 100, Note = "Acconto marzo" });
        Post("api/Anticipi", new Anticipo { CodiceAgente = "A1", DataAnticipo = DateTime.Today.AddDays(-200), Importo = 50, Note = "Acconto vecchio" });
        Post("api/Anticipi", new Anticipo { CodiceAgente = "A2", DataAnticipo = DateTime.Today.AddDays(-5), Importo = 70, Note = "Acconto altro agente" });

        var list = Render<AnticipiPage>(p => p.Add(x => x.ParameterID, Period));
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        Assert.Contains("Acconto marzo", list.Markup);

        var add = Render<AddEditAnticipoPage>(p => p.Add(x => x.ParameterID, "NEW|A1|XXX"));
        add.WaitForElement("input[name=Note]");
        // The new advance is dated three days ago, with 250 and a note.
        add.Set("input[type=date]", Day(3));
        add.Set("input[placeholder=Importo]", "250");
        add.Set("input[name=Note]", "Acconto aprile");
        add.SubmitForm();
        // After saving, the page returns to an anticipi URI for A1.
        Eventually(() => Uri.Contains("/anticipi/A1|"));
        // A window from five days ago to today holds only the new advance, dated three days ago,
        // because the seeded one is ten days old; Single enforces that.
        var added = Get<List<Anticipo>>("api/Anticipi/A1/" + Day(5) + "/" + Day(0)).Single();
        Assert.Equal((250m, "Acconto aprile"), (added.Importo, added.Note));

        // The edit form is opened by the IDAnticipo the API assigned to the new advance.
        var edit = Render<AddEditAnticipoPage>(p => p.Add(x => x.ParameterID, $"EDIT|A1|{added.IDAnticipo}"));
        edit.WaitForAssertion(() => Assert.Equal("Acconto aprile", edit.Find("input[name=Note]").GetAttribute("value")));
        edit.Set("input[placeholder=Importo]", "300");
        edit.SubmitForm();
        // The URI already contains /anticipi/A1| from the add, so the end of the edit is detected
        // by polling the stored amount instead.
        Eventually(() => Get<Anticipo>($"api/Anticipi/{added.IDAnticipo}").Importo == 300);

        list = Render<AnticipiPage>(p => p.Add(x => x.ParameterID, Period));
        // Two advances in the period now, from ten and three days ago.
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        Check(list, r => r.TextContent.Contains("Acconto marzo"));
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        // After Acconto marzo is removed, only the edited advance remains in the 90-day window.
        Assert.Equal("Acconto aprile", Get<List<Anticipo>>("api/Anticipi/A1/" + Day(90) + "/" + Day(0)).Single().Note);
    }

    [Fact]
    public void BalancesAreListedByYearAddedEditedAndDeleted()
    {
        var anno = DateTime.Today.Year;
        // One balance for January of the current year and one for December of the year before;
        // listing the current year shows only the first.
        Post("api/SaldiAgenti", new SaldoAgente { CodiceAgente = "A1", Anno = anno, Mese = 1, Saldo = 1000 });
        Post("api/SaldiAgenti", new SaldoAgente { CodiceAgente = "A1", Anno = anno - 1, Mese = 12, Saldo = 900 });

        var list = Render<SaldiPage>(p => p.Add(x => x.ParameterID, $"A1|{anno}"));
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));

        // Adds month 2 with a balance of 1500 for A1 in the current year.
        var add = Render<AddEditSaldoPage>(p => p.Add(x => x.ParameterID, $"NEW|A1|{anno}|XX"));
        add.WaitForElement("input[placeholder=Mese]");
        add.Set("input[placeholder=Mese]", "2");
        add.Set("input[placeholder=Saldo]", "1500");
        add.SubmitForm();
        Eventually(() => Uri.EndsWith($"/saldi/A1|{anno}"));
        // Balances are read back by agent, year and month.
        Assert.Equal(1500m, Get<SaldoAgente>($"api/SaldiAgenti/A1/{anno}/2").Saldo);

        var edit = Render<AddEditSaldoPage>(p => p.Add(x => x.ParameterID, $"EDIT|A1|{anno}|2"));
        // The edit form shows month 2 as "02", so the page writes the month with two digits.
        edit.WaitForAssertion(() => Assert.Equal("02", edit.Find("input[placeholder=Mese]").GetAttribute("value")));
        edit.Set("input[placeholder=Saldo]", "1600");
        edit.SubmitForm();
        // The URI still ends with the saldi route from the add, so the edit is awaited on the
        // stored balance.
        Eventually(() => Get<SaldoAgente>($"api/SaldiAgenti/A1/{anno}/2").Saldo == 1600);

        list = Render<SaldiPage>(p => p.Add(x => x.ParameterID, $"A1|{anno}"));
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        // Selects the row whose third cell reads "1", the January balance, and deletes it, leaving
        // month 2 alone.
        Check(list, r => r.QuerySelectorAll("td")[2].TextContent.Trim() == "1");
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        Assert.Null(Get<SaldoAgente>($"api/SaldiAgenti/A1/{anno}/1"));
    }

    [Fact]
    public void BalanceFormRefusesAnEmptyMonth()
    {
        var add = Render<AddEditSaldoPage>(p => p.Add(x => x.ParameterID, $"NEW|A1|{DateTime.Today.Year}|XX"));
        add.WaitForElement("input[placeholder=Saldo]");
        // Only the balance is filled, so the month stays empty.
        add.Set("input[placeholder=Saldo]", "1500");
        add.SubmitForm();

        add.WaitForAssertion(() => Assert.Contains("Il Mese del Saldo non deve essere vuoto", add.Markup));
        // No balance exists for A1 in the year, so nothing was saved.
        Assert.Empty(Get<List<SaldoAgente>>($"api/SaldiAgenti/A1/{DateTime.Today.Year}"));
    }

    [Fact]
    public void StockIsRecalculatedFromTheMovementsAndPrinted()
    {
        // Worked stock for warehouse A1, the first segment of Period. MOZZ starts from a count of
        // 10 twenty days ago, gains 5 (E) and loses 3 (U) afterwards, giving 12. RIC gains 4,
        // giving 4. The 9 of RIC loaded into A2 must not count.
        Post("api/Articoli", new Articolo { ID = "MOZZ", Descrizione = "Mozzarella", IDUm1 = "KG", PrezzoBase = 8 });
        Post("api/Articoli", new Articolo { ID = "RIC", Descrizione = "Ricotta", IDUm1 = "KG", PrezzoBase = 5 });
        Post("api/ArticoliInventario", new ArticoloInventario { IDMagazzino = "A1", IDArticolo = "MOZZ", Data = DateTime.Today.AddDays(-20), IDUm = "KG", Saldo = 10 });
        Post("api/MovimentiMagazzino", new MovimentoMagazzino { IDMagazzino = "A1", Data = DateTime.Today.AddDays(-10), TipoCausale = "E", IDArticolo = "MOZZ", UM = "KG", Qta = 5 });
        Post("api/MovimentiMagazzino", new MovimentoMagazzino { IDMagazzino = "A1", Data = DateTime.Today.AddDays(-5), TipoCausale = "U", IDArticolo = "MOZZ", UM = "KG", Qta = 3 });
        Post("api/MovimentiMagazzino", new MovimentoMagazzino { IDMagazzino = "A1", Data = DateTime.Today.AddDays(-5), TipoCausale = "E", IDArticolo = "RIC", UM = "KG", Qta = 4 });
        Post("api/MovimentiMagazzino", new MovimentoMagazzino { IDMagazzino = "A2", Data = DateTime.Today.AddDays(-5), TipoCausale = "E", IDArticolo = "RIC", UM = "KG", Qta = 9 });

        var page = Render<EsistenzePage>(p => p.Add(x => x.ParameterID, Period));
        page.WaitForElement("button[title='Ricalcola Esistenze / Inventari']");
        // The stock grid starts empty; rows appear only after the recalculation.
        Assert.Empty(page.FindAll("tr.e-row"));
        page.Press("button[title='Ricalcola Esistenze / Inventari']");
        // Ticks the box whose label mentions also generating an inventory, so the recalculation
        // also writes a count dated today, checked below for MOZZ.
        page.InvokeAsync(() => page.FindAll("label").Single(l => l.TextContent.Contains("generare anche un inventario")).QuerySelector("input")!.Change(true)).Wait();
        page.PressButton("Si");

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.e-row").Count));
        var stock = Get<List<ArticoloEsistenza>>("api/ArticoliEsistenza/GetArticoliEsistenza/A1/False").ToDictionary(e => e.IDArticolo, e => e.EsistenzaUM1);
        Assert.Equal(new Dictionary<string, decimal> { ["MOZZ"] = 12, ["RIC"] = 4 }, stock);
        Assert.Contains("Mozzarella", page.Markup);
        // The count generated today for MOZZ holds the recalculated 12.
        Assert.Equal(12m, Get<ArticoloInventario>("api/ArticoliInventario/A1/MOZZ/" + Day(0)).Saldo);

        // Both reports are saved under names that carry warehouse A1.
        page.Press("button[title='Stampa Lista Carico']");
        AssertPdfSaved("ListaCarico_A1.pdf");
        page.Press("button[title='Stampa Esistenze Valorizzata']");
        AssertPdfSaved("EsistenzaValorizzata_A1.pdf");
    }

    [Fact]
    public void CountsAreListedByPeriodAddedEditedAndPrinted()
    {
        // MOZZ has two counts, from twenty days ago (inside Period) and 200 days ago (outside),
        // hence one row.
        Post("api/Articoli", new Articolo { ID = "MOZZ", Descrizione = "Mozzarella", IDUm1 = "KG", IDUm2 = "PZ" });
        Post("api/Articoli", new Articolo { ID = "RIC", Descrizione = "Ricotta", IDUm1 = "KG" });
        Post("api/ArticoliInventario", new ArticoloInventario { IDMagazzino = "A1", IDArticolo = "MOZZ", Data = DateTime.Today.AddDays(-20), IDUm = "KG", Saldo = 10 });
        Post("api/ArticoliInventario", new ArticoloInventario { IDMagazzino = "A1", IDArticolo = "MOZZ", Data = DateTime.Today.AddDays(-200), IDUm = "KG", Saldo = 7 });

        var list = Render<InventariPage>(p => p.Add(x => x.ParameterID, Period));
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        Assert.Contains("Mozzarella", list.Markup);

        // Adds a count of 6 KG of RIC dated two days ago; counts are keyed by warehouse, article
        // and date, as the API route below shows.
        var add = Render<AddEditInventarioPage>(p => p.Add(x => x.ParameterID, "NEW|A1|XXX|YYY"));
        add.WaitForElement("input[placeholder='Cerca x Codice']");
        add.Set("input[type=date]", Day(2));
        add.Set("input[placeholder='Cerca x Codice']", "RIC");
        add.Set("select", "KG");
        add.Set("input[placeholder=Qta]", "6");
        add.SubmitForm();
        Eventually(() => Uri.Contains("/inventari/A1|"));
        var added = Get<ArticoloInventario>("api/ArticoliInventario/A1/RIC/" + Day(2));
        Assert.Equal((6m, "KG"), (added.Saldo, added.IDUm));

        var edit = Render<AddEditInventarioPage>(p => p.Add(x => x.ParameterID, "EDIT|A1|RIC|" + Day(2)));
        // The quantity is shown with two decimals, so 6 reads "6.00".
        edit.WaitForAssertion(() => Assert.Equal("6.00", edit.Find("input[placeholder=Qta]").GetAttribute("value")));
        edit.Set("input[placeholder=Qta]", "8");
        edit.SubmitForm();
        // The URI already matches /inventari/A1| from the add, so the save is awaited on the
        // stored quantity.
        Eventually(() => Get<ArticoloInventario>("api/ArticoliInventario/A1/RIC/" + Day(2)).Saldo == 8);

        list = Render<InventariPage>(p => p.Add(x => x.ParameterID, Period));
        // Two rows: the twenty-day MOZZ count and the new RIC one.
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        list.Press("button[title='Stampa Lista Inventario']");
        AssertPdfSaved("ListaInventario_A1.pdf");
    }
}
