/*
 * Drives the agent-document pages against a running data service. Each test seeds records through
 * the service's API, renders a page and acts on it as a user would, then reads the service back to
 * check what the page saved or computed. The constructor logs in as admin and creates agents AG1
 * and AG2 and articles LAT1 and BUR1, so every test starts from those four records. The tests
 * cover listing, adding, editing and validation, empty-document generation, daily sales totals
 * with their PDF, and monthly balances.
 */
using System.Net.Http.Json;
using Bunit;
using Models;
using SolmeRo.Components.Pages.Reserved.DocumentiAgenti;
using Xunit;

namespace SolmeRo.Tests;

public class DocumentiTests : DataServiceContext
{
    /// <summary>
    /// The current year. Documents dated with it fall inside the whole-year GetAll ranges the tests
    /// query and match the year segment of the edit routes.
    /// </summary>
    private static readonly int Anno = DateTime.Today.Year;

    public DocumentiTests()
    {
        LogIn();
        Post("api/Agenti", new Agente { Codice = "AG1", RagioneSociale = "Rossi Mario" });
        Post("api/Agenti", new Agente { Codice = "AG2", RagioneSociale = "Bianchi Luca" });
        Post("api/Articoli", new Articolo { ID = "LAT1", Descrizione = "Latte intero", IDUm1 = "LT", IDTipoIVA = "4", CostoBase = 1.5m });
        Post("api/Articoli", new Articolo { ID = "BUR1", Descrizione = "Burro", IDUm1 = "PZ", IDTipoIVA = "10", CostoBase = 2m });
    }

    /// <summary>
    /// Blocks until the service answers and throws on a non-success status, so a failed setup stops
    /// the test at its cause rather than at a later assertion.
    /// </summary>
    private void Post<T>(string route, T body) => Task.Run(() => Api.PostAsJsonAsync(route, body)).Result.EnsureSuccessStatusCode();

    /// <summary>
    /// The document's year is taken from its date. Rows are numbered 1000, 2000, … in the given
    /// order, take the article code as description and PZ as unit. With no rows the document is
    /// saved empty.
    /// </summary>
    private static DocumentoAgente Documento(string numero, string agente, DateTime data, params (string Articolo, double Qta, double Prezzo, double Iva)[] righe) => new()
    {
        Anno = data.Year, Numero = numero, CodiceAgente = agente, Data = data,
        Righe = righe.Select((r, i) => new DettaglioDocumentoAgente
        {
            NumeroRiga = (i + 1) * 1000, IDArticolo = r.Articolo, Descrizione = r.Articolo, IDUm = "PZ", Quantita = r.Qta, Prezzo = r.Prezzo, AliquotaIVA = r.Iva
        }).ToList()
    };

    /// <summary>
    /// Runs any action inside the renderer's dispatcher, for steps PageActions does not cover, such
    /// as a double-click or a checkbox in a chosen row.
    /// </summary>
    private static void InvokeOn<T>(IRenderedComponent<T> page, Action<IRenderedComponent<T>> action) where T : Microsoft.AspNetCore.Components.IComponent
        => page.InvokeAsync(() => action(page)).GetAwaiter().GetResult();

    [Fact]
    public void DocumentsOfThePeriodAreListedOpenedAndDeleted()
    {
        var day = new DateTime(Anno, 3, 10);
        // Documents 1 and 2 fall inside the period built below; document 3, thirty days later,
        // falls outside it.
        Post("api/DocumentiAgenti", Documento("1", "AG1", day, ("LAT1", 10, 1.5, 4)));
        Post("api/DocumentiAgenti", Documento("2", "AG2", day.AddDays(1), ("BUR1", 2, 2, 10)));
        Post("api/DocumentiAgenti", Documento("3", "AG1", day.AddDays(30)));
        // The period travels as "start|end" in the page parameter and comes back at the end of
        // every route the page navigates to.
        var periodo = $"{day:yyyy-MM-dd}|{day.AddDays(5):yyyy-MM-dd}";

        var list = Render<DocumentiAgentiPage>(p => p.Add(x => x.ParameterID, periodo));
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        // Document 1 is 10 × 1.5 = 15.00 of goods plus 4% IVA (0.60), which gives 15.60.
        Assert.Contains("15.60", list.FindAll("tr.e-row")[0].TextContent);
        Assert.Contains("Bianchi Luca", list.FindAll("tr.e-row")[1].TextContent);

        // Double-clicking a row opens it for editing; the route carries EDIT, the year, the number
        // and the period.
        InvokeOn(list, l => l.FindAll("tr.e-row")[0].DoubleClick());
        Eventually(() => Uri.EndsWith($"/addeditdocumentoagente/EDIT|{Anno}|1|{periodo}"));
        // Adding gives a route with NEW and the literal texts yyyy and xxxx in the year and number
        // segments.
        list.Press("button[title=Aggiungi]");
        Eventually(() => Uri.EndsWith($"/addeditdocumentoagente/NEW|yyyy|xxxx|{periodo}"));

        // Ticks the second row, document 2, then removes it and confirms with Si.
        InvokeOn(list, l => l.FindAll("tr.e-row")[1].QuerySelector("input.e-checkselect")!.Change(true));
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        // Document 3, outside the period, is still in the service, so only the ticked document was
        // deleted.
        Assert.Equal(["1", "3"], Get<List<DocumentoAgente>>($"api/DocumentiAgenti/GetAll/*ALL*|{Anno}-01-01|{Anno}-12-31").Select(d => d.Numero));
    }

    /// <summary>
    /// Opens the row dialog, picks the article by code, sets the quantity and confirms with OK.
    /// Callers press Annulla after their last row, before they submit.
    /// </summary>
    private static void AddRow(IRenderedComponent<AddEditDocumentoAgentePage> page, string articolo, string quantita)
    {
        page.Press("button[title='Aggiungi Riga']");
        page.Set("input[placeholder='Cerca x Codice']", articolo);
        page.Set("input[placeholder=Quantita]", quantita);
        page.PressButton("OK");
    }

    [Fact]
    public void DocumentIsAddedWithNumberedRowsThenEdited()
    {
        // With document 41 already saved this year, the test expects the form to offer 42 as the
        // next number.
        Post("api/DocumentiAgenti", Documento("41", "AG2", DateTime.Today, ("BUR1", 1, 2, 10)));
        var add = Render<AddEditDocumentoAgentePage>(p => p.Add(x => x.ParameterID, "NEW|yyyy|xxxx|2000-01-01|2000-01-31"));
        add.WaitForAssertion(() => Assert.NotNull(add.Find("input[value='42']")));
        add.Set("form select", "AG1");
        AddRow(add, "LAT1", "10");
        // The second row goes to the other agent AG2.
        add.Press("button[title='Aggiungi Riga']");
        add.Set("input[placeholder='Cerca x Codice']", "BUR1");
        add.Set("input[placeholder=Quantita]", "4");
        // With the switch on, the dialog's select that lists AG2 sets this row's IDMagazzino. The
        // first row's IDMagazzino is the document's agent, AG1.
        add.Set(".e-dialog input[role=switch]", true);
        InvokeOn(add, a => a.FindAll(".e-dialog select").Single(s => s.QuerySelector("option[value=AG2]") != null).Change("AG2"));
        add.PressButton("OK");
        add.PressButton("Annulla");
        add.SubmitForm();
        // After saving, the page returns to the list for the period passed in its parameter, not
        // for the document's own date.
        Eventually(() => Uri.EndsWith("/documentiagenti/2000-01-01|2000-01-31"));

        // The form never sets a date, yet the document is read back under the current year and
        // number 42.
        var saved = Get<DocumentoAgente>($"api/DocumentiAgenti/{Anno}/42");
        Assert.Equal("AG1", saved.CodiceAgente);
        Assert.Equal([(1000, "LAT1", 10.0, 1.5, 4.0, "AG1"), (2000, "BUR1", 4.0, 2.0, 10.0, "AG2")],
            saved.Righe.Select(r => (r.NumeroRiga, r.IDArticolo, r.Quantita, r.Prezzo, r.AliquotaIVA, r.IDMagazzino)));
        // Goods are 10 × 1.5 + 4 × 2 = 23.0. IVA is 15 × 4% + 8 × 10% = 0.6 + 0.8 = 1.4, so the
        // total is 24.4.
        Assert.Equal((23.0, 1.4, 24.4), (saved.Merce, saved.IVA, saved.Valore));

        // Waiting for both rows ensures they have loaded before the second one is double-clicked.
        var edit = Render<AddEditDocumentoAgentePage>(p => p.Add(x => x.ParameterID, $"EDIT|{Anno}|42|2000-01-01|2000-01-31"));
        edit.WaitForAssertion(() => Assert.Equal(2, edit.FindAll("tr.e-row").Count));
        InvokeOn(edit, e => e.FindAll("tr.e-row")[1].DoubleClick());
        edit.Set("input[placeholder=Quantita]", "6");
        edit.PressButton("OK");
        edit.PressButton("Annulla");
        edit.SubmitForm();
        // Raising row 2 to 6 gives 15 + 6 × 2 = 27.0 of goods. The check is polled because the
        // save finishes after the page's last render.
        Eventually(() => Get<DocumentoAgente>($"api/DocumentiAgenti/{Anno}/42").Merce == 27.0);
    }

    [Fact]
    public void DocumentFormRefusesAMissingAgentAndNumber()
    {
        var add = Render<AddEditDocumentoAgentePage>(p => p.Add(x => x.ParameterID, "NEW|yyyy|xxxx|2000-01-01|2000-01-31"));
        add.WaitForAssertion(() => Assert.NotNull(add.Find("input[value='1']")));
        add.Press("button[title='Aggiungi Riga']");
        // Adding a row before an agent and number are set shows this notice, which OK then
        // dismisses.
        add.WaitForAssertion(() => Assert.Contains("Selezionare un Agente / N. Doc. prima di aggiungere righe al Documento", add.Markup));
        add.PressButton("OK");
        // Clearing the offered number 1 leaves both agent and number missing, so submitting must
        // report both.
        add.Set("input[value='1']", "");
        add.SubmitForm();

        add.WaitForAssertion(() => Assert.Contains("Deve essere selezionato un Agente", add.Markup));
        Assert.Contains("Deve essere Impostato una Numero Documento", add.Markup);
        Assert.Empty(Get<List<DocumentoAgente>>("api/DocumentiAgenti/GetAll/*ALL*|2000-01-01|2099-12-31"));
    }

    [Fact]
    public void EmptyDocumentsAreCreatedForTheChosenAgentsOnly()
    {
        // A third agent puts three rows in the generation grid; only AG1 and AG3 are ticked below.
        Post("api/Agenti", new Agente { Codice = "AG3", RagioneSociale = "Verdi Anna" });
        var day = new DateTime(Anno, 5, 4);
        Post("api/DocumentiAgenti", Documento("7", "AG1", day.AddDays(1)));

        var page = Render<GeneraDocumentiVuotiPage>();
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tr.e-row").Count));
        // The first date input takes May 4 and the second May 6, which gives three days.
        InvokeOn(page, p => p.FindAll("input[type=date]")[0].Change(day.ToString("yyyy-MM-dd")));
        InvokeOn(page, p => p.FindAll("input[type=date]")[1].Change(day.AddDays(2).ToString("yyyy-MM-dd")));
        InvokeOn(page, p => p.FindAll("tr.e-row").First(r => r.TextContent.Contains("Rossi")).QuerySelector("input.e-checkselect")!.Change(true));
        InvokeOn(page, p => p.FindAll("tr.e-row").First(r => r.TextContent.Contains("Verdi")).QuerySelector("input.e-checkselect")!.Change(true));
        page.PressButton("Avvia Generazione");
        page.WaitForAssertion(() => Assert.Contains("Generazione Documenti terminata con successo", page.Markup));

        var docs = Get<List<DocumentoAgente>>($"api/DocumentiAgenti/GetAll/*ALL*|{Anno}-01-01|{Anno}-12-31");
        // There are six documents over two agents and three days, and AG2 is untouched. AG1's May
        // 5 entry is the seeded document 7, so no second document was made for that agent and day.
        Assert.Equal(["AG1 04", "AG1 05", "AG1 06", "AG3 04", "AG3 05", "AG3 06"],
            docs.Select(d => $"{d.CodiceAgente} {d.Data:dd}").Order());
        // The five new documents take numbers 8 to 12, after the seeded 7.
        Assert.Equal(Enumerable.Range(7, 6).Select(n => n.ToString()), docs.Select(d => d.Numero).OrderBy(int.Parse));
        Assert.All(docs, d => Assert.Empty(d.Righe));
    }

    [Fact]
    public void DailySalesAreSummedPerDayAndAgentAndPrinted()
    {
        var day = new DateTime(Anno, 6, 1);
        // AG1 has two documents on June 1 with LAT1 quantities 10 and 5; BUR1 is left out by the
        // article filter.
        Post("api/DocumentiAgenti", Documento("1", "AG1", day, ("LAT1", 10, 1.5, 4), ("BUR1", 3, 2, 10)));
        Post("api/DocumentiAgenti", Documento("2", "AG1", day, ("LAT1", 5, 1.5, 4)));
        Post("api/DocumentiAgenti", Documento("3", "AG2", day.AddDays(1), ("LAT1", 2.5, 1.5, 4)));
        Post("api/DocumentiAgenti", Documento("4", "AG2", day.AddDays(9), ("LAT1", 100, 1.5, 4)));

        var page = Render<VendiiteGiornalierePage>();
        page.WaitForAssertion(() => Assert.NotNull(page.Find("input[placeholder='Cod. Articolo']")));
        page.Set("input[placeholder='Cod. Articolo']", "LAT1");
        InvokeOn(page, p => p.FindAll("input[type=date]")[0].Change(day.ToString("yyyy-MM-dd")));
        InvokeOn(page, p => p.FindAll("input[type=date]")[1].Change(day.AddDays(2).ToString("yyyy-MM-dd")));
        page.Set("input[type=checkbox]", true);
        page.PressButton("Applica Filtro");

        // Rows sum LAT1 quantities, not values. AG1 on June 1 has 10 + 5 = 15.00 and AG2 on June 2
        // has 2.50. Document 4, nine days later, is outside the range, so the final row totals
        // 17.50.
        page.WaitForAssertion(() => Assert.Equal(
            [$"{day:dd/MM/yyyy} Rossi Mario 15.00", $"{day.AddDays(1):dd/MM/yyyy} Bianchi Luca 2.50", "TOTALE GENERALE 17.50"],
            page.FindAll("tr.e-row").Select(r => string.Join(" ", r.QuerySelectorAll("td").Select(c => c.TextContent.Trim())))));

        page.Press("button[title='Stampa Riepilogo']");
        // The summary reaches the JavaScript function saveAsFile as a file name and base64
        // content; loose JS interop only records the call.
        Eventually(() => JSInterop.Invocations["saveAsFile"].Count == 1);
        var args = JSInterop.Invocations["saveAsFile"].Single().Arguments;
        Assert.Equal("VenditeGiornaliere.pdf", args[0]);
        // A PDF begins with the bytes %PDF, so the first four decoded bytes must match them.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)args[1]!)[..4]));
    }

    [Fact]
    public void BalancesAreRecomputedFromUnpaidDocumentsAndAdvances()
    {
        // AG1 starts from a balance of 100 for December 2024; AG2 has no earlier balance.
        Post("api/SaldiAgenti", new SaldoAgente { CodiceAgente = "AG1", Anno = 2024, Mese = 12, Saldo = 100 });
        Post("api/DocumentiAgenti", Documento("1", "AG1", new DateTime(2025, 1, 10), ("LAT1", 10, 1.5, 4)));
        // This document is marked paid with Pagato "S", so the balance leaves it out.
        var pagato = Documento("2", "AG1", new DateTime(2025, 1, 11), ("BUR1", 50, 2, 10));
        pagato.Pagato = "S";
        Post("api/DocumentiAgenti", pagato);
        Post("api/DocumentiAgenti", Documento("3", "AG2", new DateTime(2025, 1, 31), ("BUR1", 4, 2, 10)));
        Post("api/DocumentiAgenti", Documento("4", "AG2", new DateTime(2025, 2, 1), ("BUR1", 9, 2, 10)));
        Post("api/Anticipi", new Anticipo { CodiceAgente = "AG1", DataAnticipo = new DateTime(2025, 1, 20), Importo = 20 });
        Post("api/Anticipi", new Anticipo { CodiceAgente = "AG2", DataAnticipo = new DateTime(2025, 1, 5), Importo = 50 });

        var page = Render<CalcoloSaldiPage>();
        InvokeOn(page, p => p.FindAll("input")[0].Change("2025"));
        InvokeOn(page, p => p.FindAll("input")[1].Change("1"));
        page.PressButton("Avvia Calcolo");
        page.WaitForAssertion(() => Assert.Contains("Calcolo Saldi Terminato", page.Markup));

        // AG1's balance is 100 carried over, plus unpaid document 1 (15 + 0.6 IVA = 15.6), minus
        // the advance of 20, which gives 95.6. Paid document 2, worth 110, is not in it.
        Assert.Equal(95.6m, Get<List<SaldoAgente>>("api/SaldiAgenti/AG1/2025").Single(s => s.Mese == 1).Saldo);
        // AG2's balance is unpaid January document 3 (8 + 0.8 IVA = 8.8) minus the advance of 50,
        // which gives −41.2. The February document 4 is excluded.
        Assert.Equal(-41.2m, Get<List<SaldoAgente>>("api/SaldiAgenti/AG2/2025").Single(s => s.Mese == 1).Saldo);
    }
}
