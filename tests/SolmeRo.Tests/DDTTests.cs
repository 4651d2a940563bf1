/*
 * Drives the DDT and warehouse pages through bUnit, seeding data over the API and reading it back
 * after operating the rendered forms and grids. The constructor posts two agents, a customer on
 * price list L1 (which lists MOZ at 9 less 10%), a supplier and two articles. Helpers post agent
 * documents and sales DDTs, tick grid rows, turn saved lines into comparable strings and check
 * that a report reached saveAsFile as a PDF. The tests cover sales, supplier and return DDTs, DDT
 * generation from agent documents, a zipped export, a sales summary, stock movements, statistics
 * and form validation.
 */
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using SolmeRo.Components.Pages.Reserved.DDTFornitori;
using SolmeRo.Components.Pages.Reserved.DDTReso;
using SolmeRo.Components.Pages.Reserved.DDTVendita;
using SolmeRo.Components.Pages.Reserved.MovimentiMagazzino;
using SolmeRo.Components.Pages.Reserved.Statistiche;
using Xunit;

namespace SolmeRo.Tests;

public class DDTTests : DataServiceContext
{
    /// <summary>
    /// Today's date as yyyy-MM-dd for page parameters and API routes, fixed when the class is first
    /// used.
    /// </summary>
    static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

    public DDTTests()
    {
        LogIn();
        Post("api/Agenti", new Agente { Codice = "AG1", RagioneSociale = "Agente Uno" });
        Post("api/Agenti", new Agente { Codice = "AG2", RagioneSociale = "Agente Due" });
        Post("api/Clienti", new Cliente { Codice = "CL1", RagioneSociale = "Bar Centrale", Agente = "AG1", IDListino = "L1" });
        Post("api/TestateListini", new TestataListino { IDListino = "L1", Descrizione = "Listino bar" });
        // Worked pricing: MOZ sold to CL1 takes price 9 and ScL1 10 from L1, while RIC, absent
        // from L1, is saved at 5, the same as its CostoBase, with no discount. Each line's iva
        // follows the article's IDTipoIVA, 4 or 10.
        Post("api/Listini", new Listino { IDListino = "L1", IDArticolo = "MOZ", Scaglione = 999999, Prezzo = 9m, ScL1 = 10, ScL2 = 0, ScL3 = 0 });
        Post("api/Fornitori", new Fornitore { Codice = "FO1", RagioneSociale = "Latteria Nord" });
        Post("api/Articoli", new Articolo { ID = "MOZ", Descrizione = "Mozzarella", IDUm1 = "KG", IDTipoIVA = "4", CostoBase = 8m });
        Post("api/Articoli", new Articolo { ID = "RIC", Descrizione = "Ricotta", IDUm1 = "KG", IDTipoIVA = "10", CostoBase = 5m });
    }

    /// <summary>
    /// Blocks on the POST and throws on a non-success status, so a rejected seed fails the test
    /// immediately.
    /// </summary>
    void Post<T>(string route, T body) =>
        Task.Run(async () => (await Api.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode()).Wait();

    void Navigate(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    /// <summary>Waits for the page to hand a PDF report to saveAsFile under a name starting with fileStart.</summary>
    void SavedPdf(string fileStart)
    {
        // Matches the file name by prefix, then checks the payload of a saveAsFile call.
        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile" && ((string)i.Arguments[0]).StartsWith(fileStart)));
        var data = (string)JSInterop.Invocations.Last(i => i.Identifier == "saveAsFile").Arguments[1];
        // The first four decoded bytes must spell the %PDF header.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(data)[..4]));
    }

    /// <summary>
    /// Ticks each row's selection box in turn, waiting for every Change on the renderer's
    /// dispatcher before the next; rows are looked up again on each pass.
    /// </summary>
    static void TickAll<T>(IRenderedComponent<T> page) where T : IComponent
    {
        for (var i = 0; i < page.FindAll("tr.e-row").Count; i++)
            page.InvokeAsync(() => page.FindAll("tr.e-row input.e-checkselect")[i].Change(true)).Wait();
    }

    /// <summary>
    /// Writes each saved line as article, quantity x price, discount % and iva, joined by "; ", so
    /// a whole DDT compares as one string; for example, 3 RIC at 5 with iva 10 reads "RIC 3x5-0%
    /// iva 10".
    /// </summary>
    static string Righe(Models.DDTVendita d) => string.Join("; ", d.Righe.Select(r => $"{r.IDArticolo} {r.Quantita}x{r.Prezzo}-{r.ScL1}% iva {r.IVA}"));

    [Fact]
    public void SalesDDTIsNumberedAddedEditedPrintedAndDeleted()
    {
        var anno = DateTime.Today.Year;
        // Opens the form for insertion; the DDT number appears only after the agent is chosen.
        var add = Render<AddEditDDTVendita>(p => p.Add(x => x.ParameterID, $"NEW|*ALL*|yyyy|xxxx | {Today}|{Today}"));
        add.WaitForElement("select");
        add.InvokeAsync(() => add.FindAll("select")[0].Change("AG1")).Wait();
        // The first text input holds the proposed number: 1 for the first DDT of the year.
        add.WaitForAssertion(() => Assert.Equal("1", add.FindAll("form input[type=text]")[0].GetAttribute("value")));
        add.InvokeAsync(() => add.FindAll("select")[1].Change("CL1")).Wait();
        add.Press("button[title='Aggiungi Riga']");
        add.Set("input[placeholder='Cerca x Codice']", "RIC");
        add.Set("input[placeholder=Quantita]", "3");
        // OK stores the line, and Annulla is pressed before the form is submitted.
        add.PressButton("OK");
        add.PressButton("Annulla");
        add.SubmitForm();
        Eventually(() => Uri.Contains("/ddtvendita/AG1|"));
        Assert.Equal("RIC 3x5-0% iva 10", Righe(Get<Models.DDTVendita>($"api/DDTVendita/{anno}/1")));

        var second = Render<AddEditDDTVendita>(p => p.Add(x => x.ParameterID, $"NEW|*ALL*|yyyy|xxxx | {Today}|{Today}"));
        second.WaitForElement("select");
        second.InvokeAsync(() => second.FindAll("select")[0].Change("AG1")).Wait();
        // With DDT 1 saved, a new DDT for AG1 proposes number 2; this one is never saved.
        second.WaitForAssertion(() => Assert.Equal("2", second.FindAll("form input[type=text]")[0].GetAttribute("value")));

        // Editing: a line changed, and a line added at the customer's price-list price and discount.
        var edit = Render<AddEditDDTVendita>(p => p.Add(x => x.ParameterID, $"EDIT|AG1|{anno}|1|{Today}|{Today}"));
        edit.WaitForAssertion(() => Assert.Single(edit.FindAll("tr.e-row")));
        // Double-clicking the only line opens it for editing, and its quantity goes from 3 to 4.
        edit.InvokeAsync(() => edit.Find("tr.e-row").DoubleClick()).Wait();
        edit.Set("input[placeholder=Quantita]", "4");
        edit.PressButton("OK");
        edit.Press("button[title='Aggiungi Riga']");
        edit.Set("input[placeholder='Cerca x Codice']", "MOZ");
        edit.Set("input[placeholder=Quantita]", "2");
        edit.PressButton("OK");
        edit.PressButton("Annulla");
        edit.SubmitForm();
        // Expected result: RIC 4 at 5 unchanged, plus MOZ 2 at CL1's list price 9 with a 10%
        // discount and iva 4.
        Eventually(() => Righe(Get<Models.DDTVendita>($"api/DDTVendita/{anno}/1")) == "RIC 4x5-0% iva 10; MOZ 2x9-10% iva 4");

        var list = Render<DDTVenditaPage>(p => p.Add(x => x.ParameterID, $"AG1|{Today}|{Today}"));
        list.WaitForAssertion(() => Assert.Contains("Bar Centrale", list.Find("tr.e-row").TextContent));
        // The ticked row is printed as DDT_{year}_1, and the same ticked DDT is then removed after
        // confirming with Si.
        list.InvokeAsync(() => list.Find("tr.e-row input.e-checkselect").Change(true)).Wait();
        list.Press("button[title='Stampa DDT']");
        SavedPdf($"DDT_{anno}_1");
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Empty(list.FindAll("tr.e-row")));
        Assert.Empty(Get<List<Models.DDTVendita>>($"api/DDTVendita/GetAll/**|**|{Today}|{Today}"));
    }

    /// <summary>
    /// Posts an agent document of the given date and number, with lines numbered from 1, in KG,
    /// priced 6 with iva 4, so DDTs built from it show "6-0% iva 4".
    /// </summary>
    void Documento(string numero, string agente, DateTime data, params (string Articolo, double Qta)[] righe) =>
        Post("api/DocumentiAgenti", new DocumentoAgente
        {
            Anno = data.Year, Numero = numero, Data = data, CodiceAgente = agente,
            Righe = righe.Select((r, i) => new DettaglioDocumentoAgente { NumeroRiga = i + 1, IDArticolo = r.Articolo, IDUm = "KG", Quantita = r.Qta, Prezzo = 6, AliquotaIVA = 4 }).ToList()
        });

    [Fact]
    public void DDTAreGeneratedFromTheChosenAgentsDocuments()
    {
        // Three documents: AG1 yesterday and today, and AG2 today.
        var ieri = DateTime.Today.AddDays(-1);
        Documento("1", "AG1", ieri, ("MOZ", 2));
        Documento("2", "AG1", DateTime.Today, ("MOZ", 1), ("RIC", 4));
        Documento("3", "AG2", DateTime.Today, ("RIC", 7));

        var page = Render<GeneraDDTPage>();
        // Two rows, one per seeded agent.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tr.e-row").Count));
        // With the date set to yesterday and both agents ticked, all three documents must come out
        // as DDTs.
        page.Set("input[type=date]", ieri.ToString("yyyy-MM-dd"));
        TickAll(page);
        page.PressButton("Avvia Generazione");
        page.WaitForAssertion(() => Assert.Contains("Generazione DDT Terminata correttamente", page.Markup));

        var ddt = Get<List<Models.DDTVendita>>($"api/DDTVendita/GetAll/**|**|{ieri:yyyy-MM-dd}|{Today}");
        // Each DDT keeps its document's number, agent and lines at 6 with no discount; Order sorts
        // the strings, so the result does not depend on the order the API returns them in.
        Assert.Equal(["AG1 1 MOZ 2x6-0% iva 4", "AG1 2 MOZ 1x6-0% iva 4; RIC 4x6-0% iva 4", "AG2 3 RIC 7x6-0% iva 4"],
            ddt.Select(d => $"{d.CodiceAgente} {d.Numero} {Righe(d)}").Order());

        // The generated DDT 3 must open in the sales DDT form with its RIC line.
        var opened = Render<AddEditDDTVendita>(p => p.Add(x => x.ParameterID, $"EDIT|AG2|{DateTime.Today.Year}|3|{Today}|{Today}"));
        opened.WaitForAssertion(() => Assert.Contains("RIC", opened.Find("tr.e-row").TextContent));
    }

    /// <summary>
    /// Posts a sales DDT directly, with lines numbered 1000, 2000 and so on, all in KG at 6 with
    /// iva 4.
    /// </summary>
    void DDT(string numero, string agente, string cliente, DateTime data, params (string Articolo, double Qta)[] righe) =>
        Post("api/DDTVendita", new Models.DDTVendita
        {
            Anno = data.Year, Numero = numero, Data = data, CodiceAgente = agente, CodiceCliente = cliente, TrasportoACura = "M",
            Righe = righe.Select((r, i) => new DettaglioDDTVendita { NumeroRiga = (i + 1) * 1000, IDArticolo = r.Articolo, IDUm = "KG", Quantita = r.Qta, Prezzo = 6, IVA = 4 }).ToList()
        });

    [Fact]
    public void ChosenAgentsDDTAreExportedAsBolseqZip()
    {
        // Worked selection over March 2025: DDT 1 (AG1, 1 March) and DDT 2 (AG2, 31 March) are
        // exported. DDT 3 falls on 1 April, outside the range, and DDT 4 belongs to AG3, whose row
        // is left unticked.
        var (dal, al) = (new DateTime(2025, 3, 1), new DateTime(2025, 3, 31));
        DDT("1", "AG1", "CL1", dal, ("MOZ", 2));
        DDT("2", "AG2", "CL1", al, ("RIC", 3), ("MOZ", 1));
        DDT("3", "AG1", "CL1", al.AddDays(1), ("RIC", 9));
        // AG3 makes the grid list three agents, of which only the first two are ticked.
        Post("api/Agenti", new Agente { Codice = "AG3", RagioneSociale = "Agente Tre" });
        DDT("4", "AG3", "CL1", al, ("RIC", 5));

        var page = Render<ExportDDTPage>();
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tr.e-row").Count));
        page.InvokeAsync(() => page.FindAll("input[type=date]")[0].Change("2025-03-01")).Wait();
        page.InvokeAsync(() => page.FindAll("input[type=date]")[1].Change("2025-03-31")).Wait();
        page.InvokeAsync(() => page.FindAll("tr.e-row input.e-checkselect")[0].Change(true)).Wait();
        page.InvokeAsync(() => page.FindAll("tr.e-row input.e-checkselect")[1].Change(true)).Wait();
        page.PressButton("Avvia Esportazione");

        Eventually(() => JSInterop.Invocations.Any(i => i.Identifier == "saveAsFile"));
        // Single also asserts that exactly one file was saved.
        var call = JSInterop.Invocations.Single(i => i.Identifier == "saveAsFile");
        Assert.Equal("BOLSEQ.zip", call.Arguments[0]);
        using var zip = new System.IO.Compression.ZipArchive(new MemoryStream(Convert.FromBase64String((string)call.Arguments[1])));
        // Splits on CRLF, dropping empty entries; the first line is skipped before the comparison.
        var lines = new StreamReader(zip.GetEntry("BOLSEQ.txt").Open()).ReadToEnd().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        // Among the semicolon-separated fields, positions 1, 3, 9 and 12 hold DDT number, agent,
        // article and quantity in the data above; DDT 2 yields one line per row, RIC then MOZ.
        Assert.Equal(["1;AG1;MOZ;2", "2;AG2;RIC;3", "2;AG2;MOZ;1"], lines.Skip(1).Select(l => l.Split(';')).Select(f => $"{f[1]};{f[3]};{f[9]};{f[12]}"));
    }

    [Fact]
    public void SalesSummaryTotalsAnArticlePerCustomerAndIsPrinted()
    {
        // Worked totals for MOZ: CL1 takes 2 + 1.5 = 3.50 over DDT 1 and 2, and CL2 takes 4.00 in
        // DDT 3, for 7.50 overall; RIC's 5 is left out by the article filter.
        Post("api/Clienti", new Cliente { Codice = "CL2", RagioneSociale = "Caseificio Sud", Agente = "AG2", IDListino = "L1" });
        DDT("1", "AG1", "CL1", DateTime.Today, ("MOZ", 2), ("RIC", 5));
        DDT("2", "AG1", "CL1", DateTime.Today, ("MOZ", 1.5));
        DDT("3", "AG2", "CL2", DateTime.Today, ("MOZ", 4));

        var page = Render<RiepilogoVendutoPage>();
        page.WaitForElement("input[placeholder='Cod. Articolo']");
        page.Set("input[placeholder='Cod. Articolo']", "MOZ");
        page.Set("input[type=checkbox]", true);
        page.PressButton("Applica Filtro");
        // Each row is read as its trimmed cells joined by spaces, so quantities are compared as
        // displayed, with two decimals.
        page.WaitForAssertion(() => Assert.Equal(["Bar Centrale 3.50", "Caseificio Sud 4.00", "TOTALE GENERALE 7.50"],
            page.FindAll("tr.e-row").Select(r => string.Join(" ", r.QuerySelectorAll("td").Select(c => c.TextContent.Trim())))));

        page.Press("button[title='Stampa Riepilogo']");
        SavedPdf("RiepilogoVenduto.pdf");
    }

    /// <summary>
    /// A supplier DDT page (supplier or return): a new DDT for FO1 with one line, then a second
    /// one numbered next; the first is edited (the line's quantity) and both are saved.
    /// </summary>
    void AddAndEditSupplierDDT<TPage>(string route, string quantita, Func<string, double> quantitaSalvata) where TPage : IComponent
    {
        var anno = DateTime.Today.Year;
        // Two passes create DDT 1 and 2 for FO1, each with one RIC line of quantity numero + 1,
        // that is 2 and then 3.
        for (var numero = 1; numero <= 2; numero++)
        {
            // TryAdd takes the parameter by name, since the generic TPage offers no property for a
            // lambda.
            var add = Render<TPage>(p => p.TryAdd("ParameterID", "NEW"));
            // The proposed number must follow the pass: 1, then 2.
            add.WaitForAssertion(() => Assert.Equal($"{numero}", add.FindAll("form input[type=text]")[0].GetAttribute("value")));
            add.Set("form select", "FO1");
            add.Press("button[title='Aggiungi Riga']");
            add.Set("input[placeholder='Cerca x Codice']", "RIC");
            // The quantity input differs between the supplier and return forms, so the caller
            // passes its selector.
            add.Set(quantita, $"{numero + 1}");
            add.PressButton("OK");
            add.PressButton("Annulla");
            add.SubmitForm();
            Eventually(() => Uri.EndsWith(route, StringComparison.OrdinalIgnoreCase));
            // quantitaSalvata reads the quantity of the saved line for the key year/number.
            Assert.Equal(numero + 1, quantitaSalvata($"{anno}/{numero}"));
            // Leaving the DDT route makes the next pass's URI wait depend on a fresh redirect
            // instead of passing at once.
            Navigate("/");
        }

        var edit = Render<TPage>(p => p.TryAdd("ParameterID", $"EDIT|{anno}|1"));
        edit.WaitForAssertion(() => Assert.Single(edit.FindAll("tr.e-row")));
        edit.InvokeAsync(() => edit.Find("tr.e-row").DoubleClick()).Wait();
        // Annulla leaves the line as it was.
        var shown = edit.Find(quantita).GetAttribute("value");
        edit.Set(quantita, "9");
        edit.PressButton("Annulla");
        edit.InvokeAsync(() => edit.Find("tr.e-row").DoubleClick()).Wait();
        Assert.Equal(shown, edit.Find(quantita).GetAttribute("value"));
        edit.Set(quantita, "6");
        edit.PressButton("OK");
        edit.SubmitForm();
        // The URI already ends with the route, so the edit is awaited on the saved quantity
        // reaching 6.
        Eventually(() => quantitaSalvata($"{anno}/1") == 6);
    }

    /// <summary>The list of a supplier DDT page: filtered to today, the first DDT printed, then both deleted.</summary>
    void PrintAndDeleteSupplierDDT<TList>(string file, bool loadsOnOpen) where TList : IComponent
    {
        var list = Render<TList>();
        list.WaitForElement("table");
        // A list that does not load on opening needs Applica Filtro before its rows appear.
        if (!loadsOnOpen) list.PressButton("Applica Filtro");
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        Assert.Contains("Latteria Nord", list.Find("tr.e-row").TextContent);
        // Only the first DDT is ticked for printing; TickAll then ticks both for deletion.
        list.InvokeAsync(() => list.FindAll("tr.e-row input.e-checkselect").First().Change(true)).Wait();
        list.Press("button[title='Stampa DDT']");
        SavedPdf(file);
        TickAll(list);
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Empty(list.FindAll("tr.e-row")));
    }

    [Fact]
    public void SupplierDDTIsNumberedAddedEditedPrintedAndDeleted()
    {
        // Here the quantity input is matched by placeholder, and the list loads on opening.
        AddAndEditSupplierDDT<AddEditDDTFornitorePage>("/ddtfornitori", "input[placeholder=Quantita]",
            key => Get<DDTFornitore>("api/DDTFornitori/" + key).Righe.Single().Quantita);
        PrintAndDeleteSupplierDDT<DDTFornitoriPage>($"DDTFornitore_{DateTime.Today.Year}_1", loadsOnOpen: true);
        Assert.Empty(Get<List<DDTFornitore>>($"api/DDTFornitori/GetAll/**|{Today}|{Today}"));
    }

    [Fact]
    public void ReturnDDTIsNumberedAddedEditedPrintedAndDeleted()
    {
        // The return form's quantity input is matched by id, and its list needs the filter
        // applied.
        AddAndEditSupplierDDT<AddEditDDTResoPage>("/ddtreso", "input#Quantita",
            key => Get<Models.DDTReso>("api/DDTReso/" + key).Righe.Single().Quantita);
        PrintAndDeleteSupplierDDT<DDTResoPage>($"DDTReso_{DateTime.Today.Year}_1", loadsOnOpen: false);
        Assert.Empty(Get<List<Models.DDTReso>>($"api/DDTReso/GetAll/**|{Today}|{Today}"));
    }

    [Fact]
    public void StockMovementsAreListedAddedEditedPrintedAndDeleted()
    {
        // Two causali: CAR of type C and SCA of type S.
        Post("api/CausaliMagazzino", new CausaleMagazzino { Codice = "CAR", Descrizione = "Carico", Tipo = "C" });
        Post("api/CausaliMagazzino", new CausaleMagazzino { Codice = "SCA", Descrizione = "Scarico", Tipo = "S" });
        // Each pass adds one movement to AG1 and returns home, so the next URI wait is not already
        // satisfied.
        foreach (var (causale, articolo, qta) in new[] { ("CAR", "MOZ", "12"), ("SCA", "RIC", "3") })
        {
            var add = Render<AddEditMovimentoMagazzinoPage>(p => p.Add(x => x.ParameterID, "NEW|AG1|0"));
            add.WaitForElement("form select");
            add.Set("form select", causale);
            add.Set("input[placeholder='Cerca x Codice']", articolo);
            add.Set("input[name=Qta]", qta);
            add.SubmitForm();
            Eventually(() => Uri.EndsWith("/MovimentiMagazzino"));
            Navigate("/");
        }
        // Movements receive IDs 1 and 2 in order and carry the causale's description and type,
        // plus KG as the unit of both articles.
        Assert.Equal(["1 AG1 CAR Carico C MOZ KG 12", "2 AG1 SCA Scarico S RIC KG 3"], Movimenti());

        var edit = Render<AddEditMovimentoMagazzinoPage>(p => p.Add(x => x.ParameterID, "EDIT|AG1|2"));
        edit.WaitForAssertion(() => Assert.Equal("3", edit.Find("input[name=Qta]").GetAttribute("value")));
        edit.Set("input[name=Qta]", "4");
        edit.SubmitForm();
        // The edit of movement 2, from 3 to 4, is awaited through the API.
        Eventually(() => Movimenti().Last() == "2 AG1 SCA Scarico S RIC KG 4");

        var list = Render<MovimentiMagazzinoPage>();
        // Waits for AG1 to appear among the options before choosing it.
        list.WaitForElement("select option[value=AG1]");
        list.Set("select", "AG1");
        list.PressButton("Applica Filtro");
        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("tr.e-row").Count));
        list.Press("button[title=Stampa]");
        SavedPdf("MovimentiMagazzino_AG1.pdf");
        // Removing the first ticked row leaves one movement in both the grid and the API.
        list.InvokeAsync(() => list.FindAll("tr.e-row input.e-checkselect").First().Change(true)).Wait();
        list.Press("button[title=Rimuovi]");
        list.PressButton("Si");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tr.e-row")));
        Assert.Single(Movimenti());
    }

    /// <summary>
    /// Lists AG1's movements dated today as strings of ID, warehouse, causale code, description,
    /// type, article, unit and quantity.
    /// </summary>
    List<string> Movimenti() => Get<List<MovimentoMagazzino>>($"api/MovimentiMagazzino/GetAll/AG1/{Today}/{Today}")
        .Select(m => $"{m.ID} {m.IDMagazzino} {m.CodiceCausale} {m.DescrizioneCausale} {m.TipoCausale} {m.IDArticolo} {m.UM} {m.Qta}").ToList();

    [Fact]
    public void AgentStatisticsAndSummaryArePrinted()
    {
        // AG1 has two lines and AG2 one; both prints are requested for AG1.
        Documento("1", "AG1", DateTime.Today, ("MOZ", 2), ("RIC", 4));
        Documento("2", "AG2", DateTime.Today, ("RIC", 1));

        var page = Render<StatistichePage>();
        page.WaitForElement("select option[value=AG1]");
        page.InvokeAsync(() => page.FindAll("select")[0].Change("AG1")).Wait();
        page.PressButton("Avvia Stampa");
        SavedPdf("Statistica_AG1.pdf");
        // With the second select set to P, the same button saves Prospetto_AG1.pdf instead of
        // Statistica_AG1.pdf.
        page.InvokeAsync(() => page.FindAll("select")[1].Change("P")).Wait();
        page.PressButton("Avvia Stampa");
        SavedPdf("Prospetto_AG1.pdf");
    }

    [Fact]
    public void FormsRefuseAnEmptyRequiredFieldWithTheirMessage()
    {
        // Renders a form with only its parameter, submits it untouched and waits for the given
        // message.
        void Refuses<TPage>(string parameter, string message) where TPage : IComponent
        {
            var page = Render<TPage>(p => p.TryAdd("ParameterID", parameter));
            page.WaitForElement("form");
            page.SubmitForm();
            page.WaitForAssertion(() => Assert.Contains(message, page.Markup));
        }
        Refuses<AddEditDDTVendita>($"NEW|*ALL*|yyyy|xxxx | {Today}|{Today}", "Deve essere selezionato un Agente");
        Refuses<AddEditDDTFornitorePage>("NEW", "Deve essere selezionato un Fornitore");
        Refuses<AddEditDDTResoPage>("NEW", "Deve essere selezionato un Fornitore");
        Refuses<AddEditMovimentoMagazzinoPage>("NEW|AG1|0", "Il Codice Articolo non deve essere vuoto");

        // All four stores must be empty for today, so none of the refused forms saved anything.
        Assert.Empty(Get<List<Models.DDTVendita>>($"api/DDTVendita/GetAll/**|**|{Today}|{Today}"));
        Assert.Empty(Get<List<DDTFornitore>>($"api/DDTFornitori/GetAll/**|{Today}|{Today}"));
        Assert.Empty(Get<List<Models.DDTReso>>($"api/DDTReso/GetAll/**|{Today}|{Today}"));
        Assert.Empty(Movimenti());
    }
}
