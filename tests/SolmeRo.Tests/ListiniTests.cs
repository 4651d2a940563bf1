/*
 * Exercises the price-list pages against the running data service. The constructor logs in and
 * seeds three articles from two suppliers with base prices, list headers L1 and L2, and rows L1:
 * MOZZ 10, RIC 6 and L2: MOZZ 11. The tests then work on headers, rows, percentage changes across
 * lists, generation from another list or from a supplier's articles, and printing. Each result is
 * checked by reading prices back through the API.
 */
using System.Net.Http.Json;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Models;
using SolmeRo.Components.Pages.Reserved.AnagraficheForms.Listini;
using Xunit;

namespace SolmeRo.Tests;

public class ListiniTests : DataServiceContext
{
    public ListiniTests()
    {
        LogIn();
        Post("api/Articoli", new Articolo { ID = "MOZZ", Descrizione = "Mozzarella", IDUm1 = "KG", Fornitore = "F1", PrezzoBase = 8, ScontoBase1 = 5 });
        Post("api/Articoli", new Articolo { ID = "RIC", Descrizione = "Ricotta", IDUm1 = "KG", Fornitore = "F1", PrezzoBase = 5 });
        Post("api/Articoli", new Articolo { ID = "BURR", Descrizione = "Burro", IDUm1 = "KG", Fornitore = "F2", PrezzoBase = 12 });
        Post("api/TestateListini", new TestataListino { IDListino = "L1", Descrizione = "Listino base", IDAgente = "0" });
        Post("api/TestateListini", new TestataListino { IDListino = "L2", Descrizione = "Listino negozi", IDAgente = "0" });
        Post("api/Listini", Row("L1", "MOZZ", 10));
        Post("api/Listini", Row("L1", "RIC", 6));
        Post("api/Listini", Row("L2", "MOZZ", 11));
    }

    /// <summary>
    /// Every row uses the same Scaglione value; only list, article and price vary.
    /// </summary>
    private static Listino Row(string listino, string articolo, decimal prezzo) =>
        new() { IDListino = listino, IDArticolo = articolo, Scaglione = 999999, Prezzo = prezzo };

    /// <summary>
    /// Throws on a non-success status, wrapped by Wait in an AggregateException, so a failed seed
    /// stops the test.
    /// </summary>
    private void Post<T>(string route, T body) =>
        Task.Run(async () => (await Api.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode()).Wait();

    /// <summary>
    /// Maps article code to price for one list. ToDictionary throws if a list holds two rows for
    /// the same article.
    /// </summary>
    private Dictionary<string, decimal> Prices(string listino) =>
        Get<List<Listino>>("api/Listini/" + listino).ToDictionary(l => l.IDArticolo, l => l.Prezzo);

    /// <summary>
    /// Finds the first row whose text contains the given text and ticks its selection box, in one
    /// dispatcher step.
    /// </summary>
    private static void Check<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
        page.InvokeAsync(() => page.FindAll("tr.e-row").First(r => r.TextContent.Contains(text)).QuerySelector("input.e-checkselect")!.Change(true)).Wait();

    /// <summary>
    /// Set acts on the first element matching input.form-check-input. On the row form and in the
    /// delete confirmation, ticking it extends the change to the other lists, as the checks on L2
    /// show.
    /// </summary>
    private static void Tick<T>(IRenderedComponent<T> page) where T : IComponent => page.Set("input.form-check-input", true);

    private IRenderedComponent<ListiniPage> ListPage()
    {
        // The rows are waited for only after Applica Filtro is pressed. The Aggiungi button shows
        // that the page has finished loading.
        var page = Render<ListiniPage>(p => p.Add(x => x.ParameterID, ""));
        page.WaitForElement("button[title=Aggiungi]");
        page.PressButton("Applica Filtro");
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tr.e-row")));
        return page;
    }

    [Fact]
    public void PriceListsAreListedAddedEditedAndDeleted()
    {
        var list = ListPage();
        Assert.Equal(2, list.FindAll("tr.e-row").Count);

        // NEW|XXX opens an empty header form.
        var add = Render<AddEditTestataListinoPage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.WaitForElement("input[name=IDListino]");
        add.Set("input[name=IDListino]", "L3");
        add.Set("input[name=Descrizione]", "Listino bar");
        add.SubmitForm();
        // After saving, the page returns to the list of price lists.
        Eventually(() => Uri.EndsWith("/listini"));
        Assert.Equal("Listino bar", Get<TestataListino>("api/TestateListini/L3").Descrizione);

        var edit = Render<AddEditTestataListinoPage>(p => p.Add(x => x.ParameterID, "EDIT|L3"));
        edit.WaitForAssertion(() => Assert.Equal("Listino bar", edit.Find("input[name=Descrizione]").GetAttribute("value")));
        edit.Set("input[name=Descrizione]", "Listino bar e ristoranti");
        edit.SubmitForm();
        // Polled, because the update reaches the service after the page's last render.
        Eventually(() => Get<TestataListino>("api/TestateListini/L3").Descrizione == "Listino bar e ristoranti");

        list = ListPage();
        Assert.Equal(3, list.FindAll("tr.e-row").Count);
        Check(list, "Listino negozi");
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        // Deleting header L2 also removes its rows.
        Assert.Null(Get<TestataListino>("api/TestateListini/L2"));
        Assert.Empty(Get<List<Listino>>("api/Listini/L2"));
    }

    [Fact]
    public void PriceListFormRefusesAnEmptyDescription()
    {
        var add = Render<AddEditTestataListinoPage>(p => p.Add(x => x.ParameterID, "NEW|XXX"));
        add.WaitForElement("input[name=IDListino]");
        add.Set("input[name=IDListino]", "L9");
        add.SubmitForm();

        // The form's own message is checked, and no header L9 reaches the service.
        add.WaitForAssertion(() => Assert.Contains("La ragione sociale non deve essere vuota", add.Markup));
        Assert.Null(Get<TestataListino>("api/TestateListini/L9"));
    }

    [Fact]
    public void PriceListRowsAreListedAddedEditedDeletedRemovedEverywhereAndPrinted()
    {
        var rows = Render<DettaglioListinoPage>(p => p.Add(x => x.ParameterID, "L1"));
        rows.WaitForAssertion(() => Assert.Equal(2, rows.FindAll("tr.e-row").Count));
        Assert.Contains("Mozzarella", rows.Markup);

        // NEW|L1|XXX adds a row to L1; the article is found by its code and the price is typed in.
        var add = Render<AddEditDettaglioListinoPage>(p => p.Add(x => x.ParameterID, "NEW|L1|XXX"));
        add.WaitForElement("input[placeholder='Cerca x Codice']");
        add.Set("input[placeholder='Cerca x Codice']", "BURR");
        add.Set("input[placeholder=Prezzo]", "13.5");
        add.SubmitForm();
        Eventually(() => Uri.EndsWith("/dettagliolistino/L1"));
        Assert.Equal(13.5m, Prices("L1")["BURR"]);

        // Changing a price in every list: the other lists get the same article's price raised by 10%.
        var edit = Render<AddEditDettaglioListinoPage>(p => p.Add(x => x.ParameterID, "EDIT|L1|MOZZ"));
        // The form shows the stored price with two decimals.
        edit.WaitForAssertion(() => Assert.Equal("10.00", edit.Find("input[placeholder=Prezzo]").GetAttribute("value")));
        edit.Set("input[placeholder=Prezzo]", "10.5");
        Tick(edit);
        edit.Set("input[placeholder='Variazione Percentuale']", "10");
        edit.SubmitForm();
        Eventually(() => Prices("L1")["MOZZ"] == 10.5m);
        // L1 gets the typed 10.5, while L2's MOZZ goes from 11 to 11 × 1.10 = 12.1.
        Assert.Equal(12.1m, Prices("L2")["MOZZ"]);

        rows = Render<DettaglioListinoPage>(p => p.Add(x => x.ParameterID, "L1"));
        rows.WaitForAssertion(() => Assert.Equal(3, rows.FindAll("tr.e-row").Count));
        // Without the tick, only L1's Ricotta row is removed.
        Check(rows, "Ricotta");
        rows.Press("button[title=Rimuovi]");
        rows.PressButton("Si");
        rows.WaitForAssertion(() => Assert.Equal(2, rows.FindAll("tr.e-row").Count));
        Assert.Equal(["BURR", "MOZZ"], Prices("L1").Keys.Order());

        Check(rows, "Mozzarella");
        rows.Press("button[title=Rimuovi]");
        // With the tick in the confirmation, MOZZ also leaves L2, whose only row it was.
        Tick(rows);
        rows.PressButton("Si");
        rows.WaitForAssertion(() => Assert.Single(rows.FindAll("tr.e-row")));
        Assert.Equal(["BURR"], Prices("L1").Keys);
        Assert.Empty(Prices("L2"));

        rows.Press("button[title=Stampa]");
        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile"));
        var saved = JSInterop.Invocations.Single(i => i.Identifier == "saveAsFile");
        Assert.Equal("Listino.pdf", saved.Arguments[0]);
        // The first four characters of the decoded content must be the PDF signature.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String((string)saved.Arguments[1]!))[..4]);
    }

    [Fact]
    public void PriceListIsGeneratedFromAnother()
    {
        var list = ListPage();
        // The ticked list, Listino negozi (L2), is the target. The source is picked by its
        // description, and its prices are raised by 10%.
        Check(list, "Listino negozi");
        list.Press("button[title='Genera da Altro Listino']");
        list.Set("input[placeholder='Seleziona Listino']", "Listino base");
        list.Set("input[placeholder='Incremento %']", "10");
        list.PressButton("Duplica Listino");

        list.WaitForAssertion(() => Assert.Contains("Generazione Listino Terminata", list.Markup));
        // L2 takes L1's prices × 1.10: MOZZ 10 becomes 11 and RIC 6 becomes 6.6. L1 itself is
        // unchanged.
        Assert.Equal(new Dictionary<string, decimal> { ["MOZZ"] = 11, ["RIC"] = 6.6m }, Prices("L2"));
        Assert.Equal(new Dictionary<string, decimal> { ["MOZZ"] = 10, ["RIC"] = 6 }, Prices("L1"));
    }

    [Fact]
    public void PriceListIsGeneratedFromTheArticlesOfASupplier()
    {
        Post("api/Fornitori", new Fornitore { Codice = "F1", RagioneSociale = "Caseificio Uno" });
        Post("api/Fornitori", new Fornitore { Codice = "F2", RagioneSociale = "Latteria Due" });
        Post("api/TestateListini", new TestataListino { IDListino = "L3", Descrizione = "Listino caseificio", IDAgente = "0" });

        // Choosing F1 in the select and applying the filter leaves MOZZ and RIC in the grid; BURR
        // belongs to F2.
        var page = Render<ListiniDaArticoliPage>(p => p.Add(x => x.ParameterID, "**"));
        page.WaitForElement("button[title='Genera Listino']");
        page.Set("select", "F1");
        page.PressButton("Applica Filtro");
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.e-row").Count));
        page.Set("input[placeholder='Seleziona Listino']", "Listino caseificio");
        page.Set("input[placeholder='Incremento %']", "25");
        page.Press("button[title='Genera Listino']");

        page.WaitForAssertion(() => Assert.Contains("Generazione Listino Terminata", page.Markup));
        var generated = Get<List<Listino>>("api/Listini/L3");
        // Prices are the articles' PrezzoBase raised by 25%: 8 × 1.25 = 10 and 5 × 1.25 = 6.25.
        Assert.Equal(new Dictionary<string, decimal> { ["MOZZ"] = 10, ["RIC"] = 6.25m }, generated.ToDictionary(l => l.IDArticolo, l => l.Prezzo));
        // MOZZ's ScontoBase1 of 5 is carried into the generated row's ScL1.
        Assert.Equal(5, generated.Single(l => l.IDArticolo == "MOZZ").ScL1);
    }
}
