/*
 * One end-to-end test covers the exchange with a handheld through a shared folder. It seeds
 * agents, customers and an article through the API, then exports AG1's tables as JSON files into
 * the folder. It then writes a documents file there and runs the import page for AG1. Finally it
 * checks the stored documents through the API. The folder is set through an environment variable
 * in the static constructor, before any instance exists.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Models;
using SolmeRo.Components.Pages.Reserved.ZIPPY.Export;
using SolmeRo.Components.Pages.Reserved.ZIPPY.Import;
using Xunit;

namespace SolmeRo.Tests;

public class ZippyTests : DataServiceContext
{
    /// <summary>The handheld's folder of this test class (the data service reads ZippyFolder from the environment).</summary>
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "solmero-tests", "zippy-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// A static constructor runs before the first instance is built, so the variable is set before
    /// the data service is created for any test.
    /// </summary>
    static ZippyTests() => Environment.SetEnvironmentVariable("ZippyFolder", Folder);

    /// <summary>
    /// All ticks run in one dispatcher call. First, unlike Single, takes the first matching row
    /// when several contain the text. The ! accepts that QuerySelector may return null.
    /// </summary>
    static void Check<T>(IRenderedComponent<T> page, params string[] texts) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.InvokeAsync(() =>
        {
            foreach (var text in texts)
                page.FindAll("tr.e-row").First(r => r.TextContent.Contains(text)).QuerySelector("input.e-checkselect")!.Change(true);
        }).Wait();

    [Fact]
    public void ExportWritesTheAgentsRecordsAndImportStoresTheHandheldsDocuments()
    {
        // Logs in inside the test, since this class has no constructor that does it.
        LogIn();
        Task.Run(async () =>
        {
            await Api.PostAsJsonAsync("api/Agenti", new Agente { Codice = "AG1", RagioneSociale = "Rossi Mario" });
            await Api.PostAsJsonAsync("api/Agenti", new Agente { Codice = "AG2", RagioneSociale = "Verdi Luca" });
            await Api.PostAsJsonAsync("api/Clienti", new Cliente { Codice = "123", RagioneSociale = "Bar Sport", Agente = "AG1" });
            await Api.PostAsJsonAsync("api/Clienti", new Cliente { Codice = "124", RagioneSociale = "Caffè Roma", Agente = "AG1" });
            await Api.PostAsJsonAsync("api/Clienti", new Cliente { Codice = "200", RagioneSociale = "Altro Cliente", Agente = "AG2" });
            await Api.PostAsJsonAsync("api/Articoli", new Articolo { ID = "A1", Descrizione = "Mozzarella", IDUm1 = "KG", IDTipoIVA = "4" });
        }).Wait();

        var export = Render<ExportToZippyPage>();
        // Waits until the agent rows are loaded before ticking any of them.
        export.WaitForAssertion(() => Assert.Contains("Rossi Mario", export.Markup));
        // Ticks two tables and only agent AG1, so AG2 gets no files.
        Check(export, "ANAGRAFE", "MAGART", "Rossi Mario");
        export.PressButton("Avvia Esportazione");
        export.WaitForAssertion(() => Assert.Contains("Generazione Dati terminata con successo", export.Markup));
        // Files are expected to be named TABLE_AGENT.json.
        var anagrafe = JsonSerializer.Deserialize<List<ANAGRAFE>>(File.ReadAllText(Path.Combine(Folder, "ANAGRAFE_AG1.json")))!;
        // Customer "123" is expected as "00012300", and 124 as "00012400". AG2's customer 200 is
        // left out. Order makes the check independent of the order in the file.
        Assert.Equal(["00012300", "00012400"], anagrafe.Select(a => a.CODICE).Order());
        Assert.Single(JsonSerializer.Deserialize<List<MAGART>>(File.ReadAllText(Path.Combine(Folder, "MAGART_AG1.json")))!);
        Assert.False(File.Exists(Path.Combine(Folder, "ANAGRAFE_AG2.json")));

        // What the handheld leaves for the agent: two documents sold to the exported customers.
        var venduti = new[] { ("00012300", 3.0), ("00012400", 5.0) }.Select(v => new DocumentoAgente
        {
            Data = DateTime.Today, Righe = [new DettaglioDocumentoAgente { NumeroRiga = 1, IDArticolo = "A1", Descrizione = v.Item1, IDUm = "KG", Quantita = v.Item2, Prezzo = 6 }]
        });
        // The file follows the DOCUMENTO_AGENT.json naming, and its quantities 3 and 5 identify
        // the rows after import.
        File.WriteAllText(Path.Combine(Folder, "DOCUMENTO_AG1.json"), JsonSerializer.Serialize(venduti));

        var import = Render<ImportFromZippyPage>();
        import.WaitForAssertion(() => Assert.Contains("Rossi Mario", import.Markup));
        Check(import, "DOCUMENTO", "Rossi Mario");
        import.PressButton("Avvia Importazione");
        import.WaitForAssertion(() => Assert.Contains("Importazione Dati terminata con successo", import.Markup));
        // Both ends of the GetAll range, AGENT|from|to, are today in yyyy-MM-dd form, which
        // matches the documents' Data.
        var oggi = DateTime.Today.ToString("yyyy-MM-dd");
        var documenti = Get<List<DocumentoAgente>>($"api/DocumentiAgenti/GetAll/AG1|{oggi}|{oggi}");
        // Both rows must arrive, every row must be given AG1 as its IDMagazzino, and the two
        // documents must get different numbers.
        Assert.Equal([3.0, 5.0], documenti.SelectMany(d => d.Righe).Select(r => r.Quantita).Order());
        Assert.All(documenti.SelectMany(d => d.Righe), r => Assert.Equal("AG1", r.IDMagazzino));
        Assert.Equal(2, documenti.Select(d => d.Numero).Distinct().Count());
    }
}
