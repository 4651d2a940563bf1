// Stand-in for the separate data API service: the exchange with Zippy, the agents' handheld
// system. The handheld's side is one folder ("ZippyFolder" in appsettings.json, default "zippy"
// under the temp folder) holding one JSON array file per kind and agent, KIND_agent.json.
// SendDati writes what the handheld needs; GetDati reads what it left (DOCUMENTO: the agent's
// documents), stores it as agent documents and renames the file to *.imported-<time>.
using System.Globalization;
using System.Text.Json;
using Models;

namespace DataApi;

public static class ZippyRoutes
{
    static readonly JsonSerializerOptions Json = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };

    public static void MapZippy(this WebApplication app, Store store)
    {
        var setting = app.Configuration["ZippyFolder"];
        var folder = string.IsNullOrWhiteSpace(setting) ? Path.Combine(Path.GetTempPath(), "zippy") : setting;
        string FileOf(string kind, string agente) =>
            Path.Combine(folder, $"{kind.ToUpperInvariant()}_{string.Concat(agente.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c))}.json");

        var articoli = store.Of<Articolo>();
        var listini = store.Of<Listino>();
        var documenti = store.Of<DocumentoAgente>();

        // Body: ZippyRequest { RequestType = kind, Parameter = agent code, CalcolaEsistenze = S|N }.
        // Answers the number of records written.
        app.MapPost("api/Zippy/SendDati", (ZippyRequest z) =>
        {
            var agente = z.Parameter;
            if (store.Of<Agente>().Find(agente) is null) return Results.BadRequest("Agente non trovato");
            Listino Prezzo(string listino, string articolo) => listini.List(l => Api.Is(l.IDListino, listino) && Api.Is(l.IDArticolo, articolo))
                .OrderByDescending(l => l.Scaglione).FirstOrDefault() ?? new Listino();
            object[]? records = z.RequestType.ToUpperInvariant() switch
            {
                // The agent's customers.
                "ANAGRAFE" => store.Of<Cliente>().List(c => Api.Is(c.Agente, agente)).Select(c => (object)c.ToANAGRAFE()).ToArray(),
                // The VAT rates the articles use.
                "ALIQUOTE" => articoli.List().Select(a => a.IDTipoIVA).Where(i => !string.IsNullOrEmpty(i)).Distinct().Order()
                    .Select(i => (object)new CodiceDescrizione { Codice = i, Descrizione = $"IVA {i}%" }).ToArray(),
                // Every article, with the prices of price lists 12 and 35 as Listino8 and Listino9.
                "MAGART" => articoli.List().Select(a => (object)a.ToMAGART(Prezzo("12", a.ID), Prezzo("35", a.ID))).ToArray(),
                // The rows of the agent's price lists.
                "LISTINI" => store.Of<TestataListino>().List(t => Api.Is(t.IDAgente, agente))
                    .SelectMany(t => listini.List(l => Api.Is(l.IDListino, t.IDListino))).Cast<object>().ToArray(),
                // Document numbering: the last agent document number of the year, the handheld goes on from it.
                "DOCANA" => [new { Anno = DateTime.Today.Year, CodiceAgente = agente, UltimoNumero = Calcoli.LastDocumento(store, DateTime.Today.Year) }],
                // The agent's stock, recomputed first with CalcolaEsistenze S.
                "MAGAZZINO" => Esistenze(store, agente, Api.Is(z.CalcolaEsistenze, "S")),
                "PAGAMENT" => store.Of<CondizionePagamento>().List().Cast<object>().ToArray(),
                _ => null
            };
            if (records is null) return Results.BadRequest($"Tipo di esportazione non gestito: {z.RequestType}");
            Directory.CreateDirectory(folder);
            File.WriteAllText(FileOf(z.RequestType, agente), JsonSerializer.Serialize(records, Json));
            return Results.Ok(records.Length);
        });

        // Body: ZippyRequest { RequestType = "DOCUMENTO", Parameter = agent code }. Each document in
        // the file becomes an agent document of that agent (a missing or taken number gets the
        // next one, as GetLastDocumento counts). Answers the number of documents stored.
        app.MapPost("api/Zippy/GetDati", (ZippyRequest z) =>
        {
            if (!Api.Is(z.RequestType, "DOCUMENTO")) return Results.BadRequest($"Tipo di importazione non gestito: {z.RequestType}");
            var file = FileOf(z.RequestType, z.Parameter);
            if (!File.Exists(file)) return Results.Ok(0);
            var letti = JsonSerializer.Deserialize<List<DocumentoAgente>>(File.ReadAllText(file), Json) ?? [];
            var stored = 0;
            lock (store.Gate)
                foreach (var d in letti)
                {
                    d.CodiceAgente = z.Parameter;
                    if (d.Data == default) d.Data = DateTime.Today;
                    if (d.Anno == 0) d.Anno = d.Data.Year;
                    if (string.IsNullOrEmpty(d.Numero) || documenti.Find(d.Anno.ToString(CultureInfo.InvariantCulture), d.Numero) is not null)
                        d.Numero = Calcoli.NextDocumento(store, d.Anno);
                    var renumber = d.Righe.Any(r => r.NumeroRiga <= 0);
                    foreach (var (r, i) in d.Righe.Select((r, i) => (r, i)))
                    {
                        if (renumber) r.NumeroRiga = i + 1;
                        if (string.IsNullOrEmpty(r.IDMagazzino)) r.IDMagazzino = z.Parameter;
                    }
                    stored += documenti.Add(d) ? 1 : 0;
                }
            File.Move(file, $"{file}.imported-{DateTime.Now:yyyyMMddHHmmss}");
            return Results.Ok(stored);
        });
    }

    static object[] Esistenze(Store store, string agente, bool ricalcola)
    {
        if (ricalcola) Calcoli.RicalcolaEsistenza(store, agente, DateTime.Today, false);
        return store.Of<ArticoloEsistenza>().List(e => Api.Is(e.IDMagazzino, agente)).Cast<object>().ToArray();
    }
}
