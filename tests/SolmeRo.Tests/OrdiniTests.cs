/*
 * Tests fresh-goods orders, their time slot, the agent documents made from them and the shopping
 * lists, against the running data service. Arrange logs in as admin and seeds supplier F1 and
 * article A1. It also seeds fresh products P1 and P2, which refer to A1 with coefficients 0.125
 * and 0.25, agents AG1 and AG2, and the stored order time slot. Tests switch user with LogInAs,
 * which also changes the token Api sends, so later service reads run as that user.
 */
using System.Net.Http.Json;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using SolmeRo.Components.Pages.Reserved.ImpostazioniForms;
using SolmeRo.Components.Pages.Reserved.ListeSpesa;
using SolmeRo.Components.Pages.Reserved.OrdiniFresco;
using Xunit;

namespace SolmeRo.Tests;

public class OrdiniTests : DataServiceContext
{
    /// <summary>
    /// Today's date in the yyyy-MM-dd form that the service routes take.
    /// </summary>
    static readonly string Oggi = DateTime.Today.ToString("yyyy-MM-dd");

    /// <summary>A fresh-goods supplier F1 with products P1 and P2 (article A1), agents AG1 and AG2, and the order time slot.</summary>
    void Arrange(string start, string end)
    {
        LogIn();
        // These posts are awaited one at a time, so the products are created after the article and
        // supplier they refer to.
        Task.Run(async () =>
        {
            await Api.PostAsJsonAsync("api/Fornitori", new Fornitore { Codice = "F1", RagioneSociale = "Latteria Alpina", Testo1 = "S" });
            await Api.PostAsJsonAsync("api/Articoli", new Articolo { ID = "A1", Descrizione = "Mozzarella", Fornitore = "F1", IDUm1 = "KG", CostoBase = 5m, IDTipoIVA = "4" });
            await Api.PostAsJsonAsync("api/ArticoliFresco", new ArticoloFresco { Codice = "P1", Descrizione = "Mozzarella 125g", RifProdotto = "A1", Coefficente = 0.125 });
            await Api.PostAsJsonAsync("api/ArticoliFresco", new ArticoloFresco { Codice = "P2", Descrizione = "Mozzarella 250g", RifProdotto = "A1", Coefficente = 0.25 });
            await Api.PostAsJsonAsync("api/Agenti", new Agente { Codice = "AG1", RagioneSociale = "Rossi Mario" });
            await Api.PostAsJsonAsync("api/Agenti", new Agente { Codice = "AG2", RagioneSociale = "Verdi Luca" });
        }).Wait();
        Fascia(start, end);
    }

    void Fascia(string start, string end)
    {
        var fascia = new DatoGenerico { Tabella = "FasceOrarie", Codice = "ORDINIFRESCO", Testo1 = start, Testo2 = end };
        // Updates the stored slot, and creates it only when the update fails. The || skips the
        // POST once the PUT succeeds, so calling Fascia twice in one test changes the same record.
        Task.Run(async () => (await Api.PutAsJsonAsync("api/DatiGenerici/FasceOrarie/ORDINIFRESCO", fascia)).IsSuccessStatusCode
            || (await Api.PostAsJsonAsync("api/DatiGenerici", fascia)).IsSuccessStatusCode).Wait();
    }

    /// <summary>Window that never contains the current time (start after end) and one that always does.</summary>
    const string Mai = "23:59:59", MaiFine = "00:00", Sempre = "00:00", SempreFine = "23:59:59";

    /// <summary>
    /// Posts an order for supplier F1 dated today; rows are numbered 1000, 2000, … in the given
    /// order.
    /// </summary>
    void Ordine(string id, string agente, params (string Prodotto, double Qta)[] righe) => Task.Run(() => Api.PostAsJsonAsync("api/OrdiniFresco", new OrdineFresco
    {
        IDOrdine = id, CodiceAgente = agente, CodiceFornitore = "F1", DataOrdine = DateTime.Today,
        Righe = righe.Select((r, i) => new DettaglioOrdineFresco { NumeroRiga = (i + 1) * 1000, CodiceProdottoFresco = r.Prodotto, Quantita = r.Qta }).ToList()
    })).Wait();

    /// <summary>
    /// Returns all of today's orders; *ALL* fills the first and last segments of the route.
    /// </summary>
    List<OrdineFresco> Ordini() => Get<List<OrdineFresco>>($"api/OrdiniFresco/GetAll/*ALL*|{Oggi}|{Oggi}|*ALL*");

    void LogInAs(string userName, string role, string codice)
    {
        // Creates the user with password pw, the given role and Codice, and a validity of one year
        // from today. It then logs in, so the pages read that role and code from MauiProgram.
        Task.Run(() => Api.PostAsJsonAsync("api/Account/Post", new User { UserName = userName, Password = "pw", Denominazione = userName, Role = role, Codice = codice, DataScadenzaValidita = DateTime.Today.AddYears(1) })).Wait();
        LogIn(userName, "pw");
    }

    void Navigate(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    /// <summary>
    /// Does not dispatch by itself. Callers wrap it in InvokeAsync, so that finding the row and
    /// ticking it happen in one renderer step.
    /// </summary>
    static void Check<T>(IRenderedComponent<T> page, string text) where T : IComponent
    {
        var row = page.FindAll("tr.e-row").First(r => r.TextContent.Contains(text));
        row.QuerySelector("input.e-checkselect")!.Change(true);
    }

    void AssertPdfSaved(string fileName)
    {
        // Waits for a saveAsFile call with this file name, then checks the last such call in case
        // the same name was saved more than once.
        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile" && (string?)i.Arguments[0] == fileName));
        var call = JSInterop.Invocations.Last(i => i.Identifier == "saveAsFile" && (string?)i.Arguments[0] == fileName);
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String((string)call.Arguments[1]!)[..4]));
    }

    [Fact]
    public void AgentAddsEditsAndDeletesAnOrderWithRowsAndPrintsIt()
    {
        // A window that never holds the current time lets the agent add orders.
        Arrange(Mai, MaiFine);
        // The order page takes its agent from this login, as the saved order shows.
        LogInAs("rossi", "A", "AG1");

        var add = Render<AddEditOrdineFrescoPage>(p => p.Add(x => x.ParameterID, "NEW"));
        // Waiting for the supplier name ensures the suppliers have loaded before the form is
        // submitted empty.
        add.WaitForAssertion(() => Assert.Contains("Latteria Alpina", add.Markup));
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Deve esistere almeno una riga in Ordine", add.Markup));
        Assert.Empty(Ordini());

        add.Set("select", "F1");
        foreach (var (prodotto, qta) in new[] { ("P1", "8"), ("P2", "4") })
        {
            add.Press("button[title='Aggiungi Riga']");
            // The product options must be present in the dialog before one is chosen.
            add.WaitForAssertion(() => Assert.Contains("Mozzarella 250g", add.Markup));
            add.Set(".e-dialog select", prodotto);
            add.Set(".e-dialog .e-numerictextbox input", qta);
            add.PressButton("OK");
        }
        add.PressButton("Annulla");
        add.WaitForAssertion(() => Assert.Contains("Mozzarella 125g", add.Find("tr.e-row").TextContent));
        add.SubmitForm();
        Eventually(() => Uri.EndsWith("/ordinifresco"));
        var ordine = Assert.Single(Ordini());
        Assert.Equal(("AG1", "F1"), (ordine.CodiceAgente, ordine.CodiceFornitore));
        // The order's agent AG1 comes from the login and its supplier F1 from the select; the rows
        // keep the order they were entered in.
        Assert.Equal([("P1", 8.0), ("P2", 4.0)], ordine.Righe.Select(r => (r.CodiceProdottoFresco, r.Quantita)));

        // An order from AG2 tests whether the list hides other agents' orders from this agent.
        Ordine("altro", "AG2", ("P1", 1));
        var list = Render<OrdiniFrescoPage>();
        list.WaitForAssertion(() => Assert.Contains("Rossi Mario", list.Markup));
        Assert.DoesNotContain("Verdi Luca", list.Markup);
        list.InvokeAsync(() => list.Find("tr.e-row").DoubleClick()).Wait();
        // The pipe in the route may arrive encoded as %7C, so both forms are accepted.
        Eventually(() => Uri.EndsWith("/addeditordinefresco/EDIT%7C" + ordine.IDOrdine) || Uri.EndsWith("/addeditordinefresco/EDIT|" + ordine.IDOrdine));

        var edit = Render<AddEditOrdineFrescoPage>(p => p.Add(x => x.ParameterID, "EDIT|" + ordine.IDOrdine));
        edit.WaitForAssertion(() => Assert.Contains("Modifica Ordine Fresco", edit.Markup));
        // Row P2 changes from 4 to 6; Righe.Last() is that row.
        edit.InvokeAsync(() => edit.FindAll("tr.e-row").First(r => r.TextContent.Contains("P2")).DoubleClick()).Wait();
        edit.Set(".e-dialog .e-numerictextbox input", "6");
        edit.PressButton("OK");
        edit.SubmitForm();
        Eventually(() => Ordini().Single(o => o.IDOrdine == ordine.IDOrdine).Righe.Last().Quantita == 6);

        list.InvokeAsync(() => Check(list, "Rossi Mario")).Wait();
        list.Press("button[title='Stampa Ordine Fresco']");
        AssertPdfSaved("OrdineFrescoAgente_AG1.pdf");
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        // Only AG2's order is left, and the service still returns it through this agent's login,
        // so hiding it in the list is the page's doing.
        Eventually(() => Ordini().Single().IDOrdine == "altro");
    }

    [Fact]
    public void TimeSlotBlocksTheAgentAndOfficeUserSeesAllOrdersReadOnlyAndPrintsSupplierReports()
    {
        // With a window that always holds the current time, the agent's Aggiungi is refused with a
        // message.
        Arrange(Sempre, SempreFine);
        Ordine("o1", "AG1", ("P1", 8));
        Ordine("o2", "AG2", ("P1", 2), ("P2", 3));

        LogInAs("rossi", "A", "AG1");
        var agent = Render<OrdiniFrescoPage>();
        agent.WaitForAssertion(() => Assert.Contains("Rossi Mario", agent.Markup));
        agent.Press("button[title=Aggiungi]");
        agent.WaitForAssertion(() => Assert.Contains("Impossibile aggiungere Ordini nelle fascie temporali non abilitate", agent.Markup));

        Fascia(Mai, MaiFine);
        // Role U with Codice 0 sees the orders of both agents.
        LogInAs("ufficio", "U", "0");
        var office = Render<OrdiniFrescoPage>();
        office.WaitForAssertion(() => Assert.Contains("Verdi Luca", office.Markup));
        Assert.Contains("Rossi Mario", office.Markup);
        var readOnly = Render<AddEditOrdineFrescoPage>(p => p.Add(x => x.ParameterID, "EDIT|o1"));
        // For this user, EDIT opens the order as Dettaglio, with no Aggiungi Riga button.
        readOnly.WaitForAssertion(() => Assert.Contains("Dettaglio Ordine Fresco", readOnly.Markup));
        Assert.Empty(readOnly.FindAll("button[title='Aggiungi Riga']"));

        office.InvokeAsync(() => Check(office, "Verdi Luca")).Wait();
        office.Press("button[title='Stampa Ordine Fresco Fornitore']");
        // The supplier reports are named by the supplier code F1, not by agent.
        AssertPdfSaved("OrdineFrescoFornitore_F1.pdf");
        office.Press("button[title='Stampa Pivot Fornitore']");
        AssertPdfSaved("PivotFornitore_F1.pdf");
    }

    [Fact]
    public void SupplierOrdersOfADayMoveToAnotherDay()
    {
        Arrange(Mai, MaiFine);
        Ordine("o1", "AG1", ("P1", 8));
        Ordine("o2", "AG2", ("P2", 3));
        var domani = DateTime.Today.AddDays(1);

        // Both of today's orders come from F1, so one supplier row covers both.
        var page = Render<CambioDataFrescoPage>();
        page.WaitForAssertion(() => Assert.Contains("TUTTI I FORNITORI", page.Markup));
        page.PressButton("Applica Filtro");
        page.WaitForAssertion(() => Assert.Contains("Latteria Alpina", page.Find("tr.e-row").TextContent));
        page.InvokeAsync(() => Check(page, "Latteria Alpina")).Wait();
        // The second date input takes the new day, tomorrow.
        page.InvokeAsync(() => page.FindAll("input[type=date]")[1].Change(domani.ToString("yyyy-MM-dd"))).Wait();
        page.Press("button[title='Cambia Data']");

        // Once no order is left today, both are read back from tomorrow for F1.
        Eventually(() => Ordini().Count == 0);
        var spostati = Get<List<OrdineFresco>>($"api/OrdiniFresco/GetAll/F1|{domani:yyyy-MM-dd}|{domani:yyyy-MM-dd}|*ALL*");
        Assert.Equal(["o1", "o2"], spostati.Select(o => o.IDOrdine).Order());
    }

    [Fact]
    public void AgentDocumentsAreGeneratedFromTheFreshOrdersFromTheAgentsList()
    {
        Arrange(Mai, MaiFine);
        Ordine("o1", "AG1", ("P1", 8), ("P2", 4));
        Ordine("o2", "AG2", ("P1", 16));
        // Returns today's agent documents for one agent.
        List<DocumentoAgente> Documenti(string agente) => Get<List<DocumentoAgente>>($"api/DocumentiAgenti/GetAll/{agente}|{Oggi}|{Oggi}");

        var agenti = Render<SolmeRo.Components.Pages.Reserved.AnagraficheForms.Agenti.AgentiPage>();
        agenti.WaitForAssertion(() => Assert.Contains("Rossi Mario", agenti.Markup));
        agenti.InvokeAsync(() => Check(agenti, "Rossi Mario")).Wait();
        agenti.Press("button[title='Genera Doc da Fresco']");
        // Ticking Rossi Mario on the agents page and pressing Genera Doc da Fresco leads to the
        // generation page for AG1.
        Eventually(() => Uri.EndsWith("/generadocdafresco/AG1"));

        var page = Render<GeneraDocDaFrescoPage>(p => p.Add(x => x.ParameterID, "AG1"));
        page.WaitForAssertion(() => Assert.Contains("Rossi Mario", page.Markup));
        page.PressButton("Avvia Generazione");
        page.WaitForAssertion(() => Assert.Contains("Generazione Documenti Terminata", page.Markup));
        var riga = Assert.Single(Assert.Single(Documenti("AG1")).Righe);
        // P1 gives 8 × 0.125 = 1 and P2 gives 4 × 0.25 = 1, which make one row of A1 with quantity
        // 2. The price 5 is A1's CostoBase.
        Assert.Equal(("A1", 2.0, 5.0), (riga.IDArticolo, riga.Quantita, riga.Prezzo));
        // Generating from the AG1 route left AG2's order alone.
        Assert.Empty(Documenti("AG2"));

        page.PressButton("OK");
        // With the page's checkbox ticked, a second run also makes AG2's document from o2: 16 ×
        // 0.125 = 2.
        page.Set("input[type=checkbox]", true);
        page.PressButton("Avvia Generazione");
        Eventually(() => Documenti("AG2").Count == 1);
        Assert.Equal(2.0, Assert.Single(Documenti("AG2")[0].Righe).Quantita);
        // AG1's first document still has a single row of 2.
        Assert.Equal(2.0, Assert.Single(Documenti("AG1")[0].Righe).Quantita);
    }

    [Fact]
    public void TimeSlotIsSavedFromItsPageAndTheOrdersPageAppliesIt()
    {
        // Arrange is not used here, so no slot is stored yet.
        LogIn();
        // An agent with code 0 exists for the user who logs in below with Codice 0.
        Task.Run(() => Api.PostAsJsonAsync("api/Agenti", new Agente { Codice = "0", RagioneSociale = "Sede" })).Wait();
        var page = Render<FasceOrariePage>();
        // With no stored slot, the start field shows 06:30.
        page.WaitForAssertion(() => Assert.Equal("06:30", page.FindAll("input[type=time]")[0].GetAttribute("value")));
        page.InvokeAsync(() => page.FindAll("input[type=time]")[0].Change("00:00")).Wait();
        page.SubmitForm();
        // A start of 00:00 is refused, and nothing is stored.
        page.WaitForAssertion(() => Assert.Contains("Deve essere selezionata una ora di inizio", page.Markup));
        Assert.Null(Get<DatoGenerico?>("api/DatiGenerici/FasceOrarie/ORDINIFRESCO"));

        page.InvokeAsync(() => page.FindAll("input[type=time]")[0].Change("00:01")).Wait();
        page.InvokeAsync(() => page.FindAll("input[type=time]")[1].Change("23:59")).Wait();
        page.SubmitForm();
        // Saving a valid slot goes back to /reserved.
        Eventually(() => Uri.EndsWith("/reserved"));
        var fascia = Get<DatoGenerico>("api/DatiGenerici/FasceOrarie/ORDINIFRESCO");
        // The times are compared as TimeOnly, so the stored text format does not matter.
        Assert.Equal((new TimeOnly(0, 1), new TimeOnly(23, 59)), (TimeOnly.Parse(fascia.Testo1!), TimeOnly.Parse(fascia.Testo2!)));

        var again = Render<FasceOrariePage>();
        again.WaitForAssertion(() => Assert.Equal("23:59", again.FindAll("input[type=time]")[1].GetAttribute("value")));
        LogInAs("rossi", "A", "0");
        var orders = Render<OrdiniFrescoPage>();
        orders.WaitForAssertion(() => Assert.Contains("Lista Ordini Fresco", orders.Markup));
        orders.Press("button[title=Aggiungi]");
        var now = TimeOnly.FromDateTime(DateTime.Now);
        // The refusal is checked only when the current time falls strictly between 00:01 and
        // 23:59. In the first or last minute of the day the outcome goes unchecked.
        if (now > new TimeOnly(0, 1) && now < new TimeOnly(23, 59))
            orders.WaitForAssertion(() => Assert.Contains("Impossibile aggiungere Ordini", orders.Markup));
    }

    [Fact]
    public void AgentAddsEditsPrintsAndDeletesItsShoppingListAndTheOfficeSeesAll()
    {
        Arrange(Mai, MaiFine);
        Task.Run(async () =>
        {
            await Api.PostAsJsonAsync("api/ArticoliSpesa", new ArticoloSpesa { IDArticolo = "S1", Variante = "01", Descrizione = "Burro 1kg", UM = "PZ" });
            await Api.PostAsJsonAsync("api/ArticoliSpesa", new ArticoloSpesa { IDArticolo = "S2", Variante = "01", Descrizione = "Panna 500ml", UM = "PZ" });
            // AG2 already has a list, which this agent must not see and the office user must.
            await Api.PostAsJsonAsync("api/ListeSpesa", new ListaSpesa { CodiceAgente = "AG2", Righe = [new DettaglioListaSpesa { NumeroRiga = 1000, IDArticolo = "S1", Variante = "01", Descrizione = "Burro 1kg", IDUm = "PZ", Quantita = 1 }] });
        }).Wait();
        LogInAs("rossi", "A", "AG1");

        var list = Render<ListeSpesaPage>();
        list.WaitForAssertion(() => Assert.Contains("La tua Lista Spesa", list.Markup));
        Assert.DoesNotContain("Verdi Luca", list.Markup);
        list.Press("button[title=Aggiungi]");
        // The agent's Aggiungi opens the form for its own code AG1; the pipe may arrive encoded as
        // %7C.
        Eventually(() => Uri.EndsWith("/addeditlistaspesa/NEW%7CAG1") || Uri.EndsWith("/addeditlistaspesa/NEW|AG1"));

        var add = Render<AddEditListaSpesaPage>(p => p.Add(x => x.ParameterID, "NEW|AG1"));
        add.WaitForAssertion(() => Assert.Contains("Rossi Mario", add.Markup));
        add.SubmitForm();
        add.WaitForAssertion(() => Assert.Contains("Deve esistere almeno una riga nella Lista", add.Markup));
        // The refused list was not saved; the service gives back null for AG1.
        Assert.Null(Get<ListaSpesa?>("api/ListeSpesa/AG1"));
        foreach (var (codice, pezzi) in new[] { ("S1", "3"), ("S2", "5") })
        {
            add.Press("button[title='Aggiungi Riga']");
            add.Set(".e-dialog input[placeholder='Cerca x Codice']", codice);
            add.Set(".e-dialog input[placeholder=Pezzi]", pezzi);
            add.PressButton("OK");
        }
        add.PressButton("Annulla");
        add.SubmitForm();
        Eventually(() => Uri.EndsWith("/listespesa"));
        // Quantities typed as Pezzi are stored as Quantita.
        Assert.Equal([("S1", 3.0), ("S2", 5.0)], Get<ListaSpesa>("api/ListeSpesa/AG1").Righe.Select(r => (r.IDArticolo, r.Quantita)));

        var edit = Render<AddEditListaSpesaPage>(p => p.Add(x => x.ParameterID, "EDIT|AG1"));
        edit.WaitForAssertion(() => Assert.Contains("Panna 500ml", edit.Markup));
        edit.InvokeAsync(() => edit.FindAll("tr.e-row").First(r => r.TextContent.Contains("Panna")).DoubleClick()).Wait();
        edit.Set(".e-dialog input[placeholder=Pezzi]", "7");
        edit.PressButton("OK");
        edit.SubmitForm();
        // Panna is the last row; it goes from 5 to 7.
        Eventually(() => Get<ListaSpesa>("api/ListeSpesa/AG1").Righe.Last().Quantita == 7);

        var mine = Render<ListeSpesaPage>();
        mine.WaitForAssertion(() => Assert.Contains("Rossi Mario", mine.Markup));
        mine.InvokeAsync(() => Check(mine, "Rossi Mario")).Wait();
        mine.Press("button[title='Stampa Lista Spesa']");
        // The file name carries the agent code.
        AssertPdfSaved("ListaSpesa_AG1.pdf");

        LogInAs("ufficio", "U", "0");
        var all = Render<ListeSpesaPage>();
        // The office user also sees AG2's list.
        all.WaitForAssertion(() => Assert.Contains("Verdi Luca", all.Markup));
        all.InvokeAsync(() => Check(all, "Rossi Mario")).Wait();
        all.Press("button[title=Rimuovi]");
        all.PressButton("Si");
        // The deletion is polled on the service, and then the page must drop the row.
        Eventually(() => Get<ListaSpesa?>("api/ListeSpesa/AG1") is null);
        all.WaitForAssertion(() => Assert.DoesNotContain("Rossi Mario", all.Markup));
    }
}
