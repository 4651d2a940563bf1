// Stand-in for the separate data API service, kept in memory: the computing routes (stock and
// balance recalculation, price-list generation, empty documents, DDT from documents, documents
// from fresh orders, order date change, DDT export, sales summaries). Calcoli holds the
// computations the reports and the Zippy routes share.
//
// How the records relate here: an agent's warehouse is the agent's code. Agent documents are what
// the agent sold (priced at the article's cost, which the agent owes): they take from the agent's
// stock and add to its balance. Stock movements with a reason of type E add, type U take away;
// a stock count (ArticoloInventario) is the starting point from its day on.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using Models;

namespace DataApi;

public static class Calcoli
{
    /// <summary>A quantity in the article's first unit (one given in its second unit is converted back).</summary>
    public static double InUM1(Articolo? a, string? um, double q) =>
        a is null || a.CoeffUM1UM2 == 0 || Api.Is(um, a.IDUm1) || !Api.Is(um, a.IDUm2) ? q
        : a.OpUM1UM2 == "D" ? q * a.CoeffUM1UM2 : q / a.CoeffUM1UM2;

    public static double InUM2(Articolo a, double q1) =>
        a.CoeffUM1UM2 == 0 ? 0 : a.OpUM1UM2 == "D" ? q1 / a.CoeffUM1UM2 : q1 * a.CoeffUM1UM2;

    public static double Aliquota(Articolo a) =>
        double.TryParse(a.IDTipoIVA, NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0;

    /// <summary>
    /// Recomputes the agent's stock per article up to the given day and stores it as its
    /// ArticoloEsistenza rows (the old ones are replaced); with inventario it also stores the
    /// result as the agent's stock count of that day. Answers the number of articles.
    /// </summary>
    public static int RicalcolaEsistenza(Store store, string agente, DateTime fino, bool inventario)
    {
        var articoli = store.Of<Articolo>();
        var esistenze = store.Of<ArticoloEsistenza>();
        var inventari = store.Of<ArticoloInventario>();
        lock (store.Gate)
        {
            var basi = inventari.Rows.Where(i => Api.Is(i.IDMagazzino, agente) && i.Data.Date <= fino.Date)
                .GroupBy(i => i.IDArticolo, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.MaxBy(i => i.Data)!, StringComparer.OrdinalIgnoreCase);
            var qta = basi.ToDictionary(b => b.Key, b => (double)b.Value.Saldo, StringComparer.OrdinalIgnoreCase);
            void Add(string articolo, DateTime data, string? um, double q)
            {
                if (data.Date > fino.Date || basi.TryGetValue(articolo, out var b) && data.Date <= b.Data.Date) return;
                qta[articolo] = qta.GetValueOrDefault(articolo) + InUM1(articoli.Find(articolo), um, q);
            }

            var causali = store.Of<CausaleMagazzino>();
            foreach (var m in store.Of<MovimentoMagazzino>().Rows.Where(m => Api.Is(m.IDMagazzino, agente)))
            {
                var tipo = string.IsNullOrEmpty(m.TipoCausale) ? causali.Find(m.CodiceCausale)?.Tipo : m.TipoCausale;
                Add(m.IDArticolo, m.Data, m.UM, (double)m.Qta * (Api.Is(tipo, "U") ? -1 : 1));
            }
            foreach (var d in store.Of<DocumentoAgente>().Rows)
                foreach (var r in d.Righe.Where(r => r.TipoRiga == "I"
                             && Api.Is(string.IsNullOrEmpty(r.IDMagazzino) ? d.CodiceAgente : r.IDMagazzino, agente)))
                    Add(r.IDArticolo, d.Data, r.IDUm, -r.Quantita);

            esistenze.RemoveAll(e => Api.Is(e.IDMagazzino, agente));
            foreach (var (id, q) in qta)
            {
                var a = articoli.Find(id);
                esistenze.Add(new ArticoloEsistenza
                {
                    IDMagazzino = agente, IDArticolo = id, IDUm1 = a?.IDUm1, IDUm2 = a?.IDUm2,
                    EsistenzaUM1 = (decimal)Math.Round(q, 3), EsistenzaUM2 = a is null ? 0 : (decimal)Math.Round(InUM2(a, q), 3)
                });
                if (!inventario) continue;
                inventari.RemoveAll(i => Api.Is(i.IDMagazzino, agente) && Api.Is(i.IDArticolo, id) && i.Data.Date == fino.Date);
                inventari.Add(new ArticoloInventario { IDMagazzino = agente, IDArticolo = id, Data = DateTime.SpecifyKind(fino.Date, DateTimeKind.Unspecified), IDUm = a?.IDUm1, Saldo = (decimal)Math.Round(q, 3) });
            }
            return qta.Count;
        }
    }

    /// <summary>What the agent's unpaid documents charge (goods + VAT) and its advances, in a period.</summary>
    public static (decimal Documenti, decimal Anticipi) Movimenti(Store store, string agente, DateTime dal, DateTime al)
    {
        lock (store.Gate)
            return ((decimal)Math.Round(store.Of<DocumentoAgente>().Rows
                        .Where(d => Api.Is(d.CodiceAgente, agente) && d.Pagato != "S" && Api.Within(d.Data, dal, al)).Sum(d => d.Valore), 2),
                    store.Of<Anticipo>().Rows.Where(a => Api.Is(a.CodiceAgente, agente) && Api.Within(a.DataAnticipo, dal, al)).Sum(a => a.Importo ?? 0));
    }

    /// <summary>The agent's balance at the end of a day: the stored balance of the month before plus the month's movements so far.</summary>
    public static decimal Saldo(Store store, string agente, DateTime giorno)
    {
        var inizio = new DateTime(giorno.Year, giorno.Month, 1);
        var prima = inizio.AddMonths(-1);
        var saldo = store.Of<SaldoAgente>().Find(agente, prima.Year.ToString(), prima.Month.ToString())?.Saldo ?? 0;
        var (documenti, anticipi) = Movimenti(store, agente, inizio, giorno);
        return saldo + documenti - anticipi;
    }

    /// <summary>With the "S" flag the summaries end with a grand total row.</summary>
    static void Totale<T>(List<T> rows, bool totale, Func<double, T> make, Func<T, double> qta)
    {
        if (totale) rows.Add(make(rows.Sum(qta)));
    }

    /// <summary>Sales DDT quantities of an article per customer (agent "**"/"*ALL*" = all; empty article = all).</summary>
    public static List<VenditeGiornaliereVELVIMEX> VenditeGiornaliere(Store store, string agente, DateTime dal, DateTime al, string articolo, bool totale)
    {
        var clienti = store.Of<Cliente>();
        lock (store.Gate)
        {
            var rows = store.Of<DDTVendita>().Rows
                .Where(d => (Api.Any(agente) || Api.Is(d.CodiceAgente, agente)) && Api.Within(d.Data, dal, al))
                .SelectMany(d => d.Righe.Where(r => r.TipoRiga == "I" && (articolo == "" || Api.Is(r.IDArticolo, articolo)))
                    .Select(r => (Cliente: clienti.Find(d.CodiceCliente)?.RagioneSociale ?? d.CodiceCliente, r.Quantita)))
                .GroupBy(x => x.Cliente).OrderBy(g => g.Key)
                .Select(g => new VenditeGiornaliereVELVIMEX { Cliente = g.Key, Quantita = g.Sum(x => x.Quantita) }).ToList();
            Totale(rows, totale, q => new VenditeGiornaliereVELVIMEX { Cliente = "TOTALE GENERALE", Quantita = q }, r => r.Quantita);
            return rows;
        }
    }

    /// <summary>
    /// Agent documents' quantities of an article: "N" per day and agent, "A" per agent, "S" per day
    /// and agent plus the grand total. Empty article = all.
    /// </summary>
    public static List<VenditeGiornaliere> RiepilogoVenduto(Store store, string articolo, DateTime dal, DateTime al, string totali)
    {
        var agenti = store.Of<Agente>();
        lock (store.Gate)
        {
            var righe = store.Of<DocumentoAgente>().Rows.Where(d => Api.Within(d.Data, dal, al))
                .SelectMany(d => d.Righe.Where(r => r.TipoRiga == "I" && (articolo == "" || Api.Is(r.IDArticolo, articolo)))
                    .Select(r => (d.Data.Date, Agente: agenti.Find(d.CodiceAgente)?.RagioneSociale ?? d.CodiceAgente, r.Quantita)));
            var rows = (totali == "A"
                    ? righe.GroupBy(x => x.Agente).OrderBy(g => g.Key)
                        .Select(g => new VenditeGiornaliere { Agente = g.Key, Quantita = g.Sum(x => x.Quantita) })
                    : righe.GroupBy(x => (x.Date, x.Agente)).OrderBy(g => g.Key)
                        .Select(g => new VenditeGiornaliere { Agente = $"{Reports.D(g.Key.Date)} {g.Key.Agente}", Quantita = g.Sum(x => x.Quantita) }))
                .ToList();
            Totale(rows, totali == "S", q => new VenditeGiornaliere { Agente = "TOTALE GENERALE", Quantita = q }, r => r.Quantita);
            return rows;
        }
    }

    /// <summary>The last agent document number of the year, as GetLastDocumento answers it.</summary>
    public static int LastDocumento(Store store, int anno)
    {
        lock (store.Gate) return Api.LastNumber(store.Of<DocumentoAgente>().Rows.Where(d => d.Anno == anno).Select(d => d.Numero));
    }

    public static string NextDocumento(Store store, int anno) => (LastDocumento(store, anno) + 1).ToString();

    public static string NextDDTAgente(Store store, int anno, string agente)
    {
        lock (store.Gate)
            return (Api.LastNumber(store.Of<DDTVendita>().Rows.Where(d => d.Anno == anno).Select(d => d.Numero)) + 1).ToString();
    }
}

public static class ComputingRoutes
{
    /// <summary>A percentage as the pages write it (decimal.ToString in their culture: "2,5" or "2.5").</summary>
    static decimal Percent(string s) => decimal.Parse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);

    static decimal Aumenta(decimal prezzo, decimal percentuale, bool zero) => zero ? 0 : Math.Round(prezzo * (1 + percentuale / 100), 4);

    public static void MapComputing(this WebApplication app, Store store)
    {
        var agenti = store.Of<Agente>();
        var articoli = store.Of<Articolo>();
        var testate = store.Of<TestataListino>();
        var listini = store.Of<Listino>();
        var documenti = store.Of<DocumentoAgente>();
        var vendita = store.Of<DDTVendita>();
        var ordini = store.Of<OrdineFresco>();
        var freschi = store.Of<ArticoloFresco>();
        var saldi = store.Of<SaldoAgente>();

        // S also stores the result as today's stock count. true when done.
        app.MapGet("api/ArticoliEsistenza/RicalcolaEsistenza/{agente}/{inventario}", (string agente, string inventario) =>
        {
            if (agenti.Find(agente) is null) return false;
            Calcoli.RicalcolaEsistenza(store, agente, DateTime.Today, Api.Is(inventario, "S"));
            return true;
        });

        // Each agent's balance at the end of the month: previous month's balance + the month's
        // unpaid documents (goods + VAT) − the month's advances.
        app.MapGet("api/SaldiAgenti/RicalcolaSaldi/{anno}/{mese}", (int anno, int mese) =>
        {
            if (mese is < 1 or > 12) return Results.BadRequest("Mese non valido");
            var fine = new DateTime(anno, mese, 1).AddMonths(1).AddDays(-1);
            lock (store.Gate)
                foreach (var a in agenti.Rows.ToList())
                {
                    var saldo = new SaldoAgente { CodiceAgente = a.Codice, Anno = anno, Mese = (short)mese, Saldo = Calcoli.Saldo(store, a.Codice, fine) };
                    if (!saldi.Replace(saldo)) saldi.Add(saldo);
                }
            return Results.Ok(true);
        });

        // Copies the source list's rows into the target list (same article and tier replaced),
        // prices raised by the percentage, or zero with S.
        app.MapGet("api/TestateListini/GeneraListino/{origine}/{destinazione}/{percentuale}/{zero}",
            (string origine, string destinazione, string percentuale, string zero) =>
        {
            var p = Percent(percentuale);
            lock (store.Gate)
            {
                if (testate.Find(origine) is null || testate.Find(destinazione) is not { } dest || Api.Is(origine, destinazione)) return false;
                foreach (var l in listini.Rows.Where(l => Api.Is(l.IDListino, origine)).ToList())
                {
                    var row = Table<Listino>.Copy(l);
                    (row.IDListino, row.Prezzo, row.ModificaInTuttiIListini) = (dest.IDListino, Aumenta(l.Prezzo, p, Api.Is(zero, "S")), false);
                    listini.RemoveAll(x => listini.KeyOf(x).SequenceEqual(listini.KeyOf(row), StringComparer.OrdinalIgnoreCase));
                    listini.Add(row);
                }
                return true;
            }
        });

        // One row (tier 999999) per article of the supplier ("**" = all articles) in the target
        // list: the article's base price raised by the percentage (or zero with S), its discounts.
        app.MapGet("api/TestateListini/GeneraListinoDaArticoli/{fornitore}/{destinazione}/{percentuale}/{zero}",
            (string fornitore, string destinazione, string percentuale, string zero) =>
        {
            var p = Percent(percentuale);
            lock (store.Gate)
            {
                if (testate.Find(destinazione) is not { } dest) return false;
                foreach (var a in articoli.Rows.Where(a => Api.Any(fornitore) || Api.Is(a.Fornitore, fornitore)).ToList())
                {
                    listini.RemoveAll(l => Api.Is(l.IDListino, dest.IDListino) && Api.Is(l.IDArticolo, a.ID) && l.Scaglione == 999999);
                    listini.Add(new Listino
                    {
                        IDListino = dest.IDListino, IDArticolo = a.ID, Scaglione = 999999, Prezzo = Aumenta(a.PrezzoBase, p, Api.Is(zero, "S")),
                        ScL1 = (double)a.ScontoBase1, ScL2 = (double)a.ScontoBase2, ScL3 = (double)a.ScontoBase3
                    });
                }
                return true;
            }
        });

        // One empty document per day of the period for the agent, unless it already has one that day.
        app.MapPost("api/DocumentiAgenti/CreateDocumentiVuoti", (CreateDocumentiVuotiParameter p) =>
        {
            if (agenti.Find(p.CodiceAgente) is null) return new CreateDocumentiVuotiResponse { Status = false, CodiceAgente = p.CodiceAgente };
            lock (store.Gate)
                for (var day = p.dtStart.Date; day <= p.dtEnd.Date; day = day.AddDays(1))
                    if (!documenti.Rows.Any(d => Api.Is(d.CodiceAgente, p.CodiceAgente) && d.Data.Date == day))
                        documenti.Add(new DocumentoAgente { Anno = day.Year, Numero = Calcoli.NextDocumento(store, day.Year), Data = day, CodiceAgente = p.CodiceAgente });
            return new CreateDocumentiVuotiResponse { Status = true, CodiceAgente = p.CodiceAgente };
        });

        // One sales DDT per day of the period on which the agent has documents with lines, made
        // to the agent's code as customer, with the documents' lines; a day that already has such
        // a DDT is skipped. Numbers follow GetLastDDTAgente.
        app.MapGet("api/DocumentiAgenti/GeneraDDTDaDocumenti/{agente}/{dal}/{al}", (string agente, DateTime dal, DateTime al) =>
        {
            lock (store.Gate)
            {
                if (agenti.Find(agente) is not { } a) return false;
                foreach (var giorno in documenti.Rows.Where(d => Api.Is(d.CodiceAgente, agente) && Api.Within(d.Data, dal, al) && d.Righe.Count > 0)
                             .GroupBy(d => d.Data.Date).OrderBy(g => g.Key))
                {
                    if (vendita.Rows.Any(d => Api.Is(d.CodiceAgente, agente) && Api.Is(d.CodiceCliente, agente) && d.Data.Date == giorno.Key)) continue;
                    var righe = giorno.OrderBy(d => Api.LastNumber([d.Numero])).SelectMany(d => d.Righe.OrderBy(r => r.NumeroRiga))
                        .Select((r, i) => new DettaglioDDTVendita
                        {
                            NumeroRiga = i + 1, TipoRiga = r.TipoRiga, IDArticolo = r.IDArticolo, Descrizione = r.Descrizione ?? "",
                            Aggiuntiva = r.Aggiuntiva ?? "", IDUm = r.IDUm, IDMagazzino = a.Codice, Quantita = r.Quantita, Prezzo = r.Prezzo,
                            IVA = r.AliquotaIVA, ScL1 = r.Sc1, ScL2 = r.Sc2, ScL3 = r.Sc3
                        }).ToList();
                    vendita.Add(new DDTVendita
                    {
                        Anno = giorno.Key.Year, Numero = Calcoli.NextDDTAgente(store, giorno.Key.Year, a.Codice), Data = giorno.Key,
                        CodiceAgente = a.Codice, CodiceCliente = a.Codice, Righe = righe
                    });
                }
                return true;
            }
        });

        // The chosen agents' ("A|B") sales DDT of the period as BOLSEQ.zip (base64 text) holding
        // BOLSEQ.txt: a header line, then one ';'-separated line per DDT row.
        app.MapGet("api/DDTVendita/ExportDDT/{agenti}/{dal}/{al}", (string agenti, DateTime dal, DateTime al) =>
        {
            var codici = agenti.Split('|').ToHashSet(StringComparer.OrdinalIgnoreCase);
            static string F(object? v) => Store.Format(v).Replace(';', ',').Replace('\n', ' ').Replace('\r', ' ');
            var text = new StringBuilder("Anno;Numero;Data;CodiceAgente;CodiceCliente;RagioneSociale;CodiceIndirizzo;Riga;TipoRiga;IDArticolo;Descrizione;UM;Quantita;Prezzo;Sc1;Sc2;Sc3;IVA;Importo\r\n");
            foreach (var d in vendita.List(d => codici.Contains(d.CodiceAgente) && Api.Within(d.Data, dal, al))
                         .OrderBy(d => d.Data).ThenBy(d => d.CodiceAgente).ThenBy(d => Api.LastNumber([d.Numero])))
                foreach (var r in d.Righe)
                    text.AppendJoin(';', new object?[] { d.Anno, d.Numero, d.Data, d.CodiceAgente, d.CodiceCliente, d.Cliente?.RagioneSociale, d.CodiceIndirizzo,
                        r.NumeroRiga, r.TipoRiga, r.IDArticolo, r.Descrizione, r.IDUm, r.Quantita, r.Prezzo, r.ScL1, r.ScL2, r.ScL3, r.IVA, r.ValoreRiga }.Select(F))
                        .Append("\r\n");
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(archive.CreateEntry("BOLSEQ.txt").Open(), new UTF8Encoding(false)))
                entry.Write(text);
            return Results.Text(Convert.ToBase64String(zip.ToArray()), "text/plain");
        });

        // Filter agent/from/to/article/S|N (the article may be empty: a catch-all keeps the empty segment).
        app.MapGet("api/DDTVendita/GetVenditeGiornaliere/{**filtro}", (string filtro) =>
        {
            var f = filtro.Split('/');
            return Calcoli.VenditeGiornaliere(store, f[0], Api.Day(f[1]), Api.Day(f[2]), f[3], Api.Is(f[4], "S"));
        });

        // Filter article|from|to|N|A|S.
        app.MapGet("api/DocumentiAgenti/GetRiepilogoVenduto/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            return Calcoli.RiepilogoVenduto(store, f[0], Api.Day(f[1]), Api.Day(f[2]), f[3]);
        });

        // The fresh orders of a day (one agent, or "**" for all) become, per agent, lines of its
        // document of the target day (the existing one, else a new one): each fresh product marked
        // for documents gives its reference article, quantity converted by the product's operator
        // and coefficient, at the article's cost price as the document page does. Lines made from
        // the same order day before are replaced, so running it again does not double them.
        app.MapGet("api/DocumentiAgenti/GeneraDocDaFresco/{agente}/{dataOrdini}/{dataDoc}", (string agente, DateTime dataOrdini, DateTime dataDoc) =>
        {
            var marker = $"Da ordini fresco del {Reports.D(dataOrdini)}";
            lock (store.Gate)
            {
                foreach (var perAgente in ordini.Rows.Where(o => o.DataOrdine.Date == dataOrdini.Date && (Api.Any(agente) || Api.Is(o.CodiceAgente, agente)))
                             .GroupBy(o => o.CodiceAgente, StringComparer.OrdinalIgnoreCase))
                {
                    var quantita = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                    foreach (var r in perAgente.SelectMany(o => o.Righe))
                    {
                        if (freschi.Find(r.CodiceProdottoFresco) is not { GenerazioneDocAgenti: "S" } f || articoli.Find(f.RifProdotto) is not { } a) continue;
                        var q = f.Operatore == "D" && f.Coefficente != 0 ? r.Quantita / f.Coefficente : r.Quantita * f.Coefficente;
                        quantita[a.ID] = quantita.GetValueOrDefault(a.ID) + q;
                    }
                    if (quantita.Count == 0) continue;
                    var existing = documenti.Rows.FirstOrDefault(d => Api.Is(d.CodiceAgente, perAgente.Key) && d.Data.Date == dataDoc.Date);
                    var doc = existing is null
                        ? new DocumentoAgente { Anno = dataDoc.Year, Numero = Calcoli.NextDocumento(store, dataDoc.Year), Data = dataDoc.Date, CodiceAgente = perAgente.Key }
                        : Table<DocumentoAgente>.Copy(existing);
                    var righe = doc.Righe.Where(r => r.Aggiuntiva != marker).ToList();
                    foreach (var (id, q) in quantita)
                    {
                        var a = articoli.Find(id)!;
                        righe.Add(new DettaglioDocumentoAgente
                        {
                            NumeroRiga = righe.Select(r => r.NumeroRiga).DefaultIfEmpty(0).Max() + 1, IDArticolo = a.ID, Descrizione = a.Descrizione,
                            Aggiuntiva = marker, IDUm = a.IDUm1 ?? "", IDMagazzino = perAgente.Key, Quantita = Math.Round(q, 3),
                            Prezzo = (double)a.CostoBase, Sc1 = (double)a.ScontoBase1, Sc2 = (double)a.ScontoBase2, Sc3 = (double)a.ScontoBase3,
                            AliquotaIVA = Calcoli.Aliquota(a)
                        });
                    }
                    doc.Righe = righe;
                    if (existing is null) documenti.Add(doc); else documenti.Replace(doc);
                }
                return true;
            }
        });

        // Moves a supplier's fresh orders of one day to another day; answers a message.
        app.MapGet("api/OrdiniFresco/CambioDataOrdini/{fornitore}/{da}/{a}", (string fornitore, DateTime da, DateTime a) =>
        {
            var moved = 0;
            lock (store.Gate)
                foreach (var o in ordini.Rows.Where(o => Api.Is(o.CodiceFornitore, fornitore) && o.DataOrdine.Date == da.Date).ToList())
                {
                    var copy = Table<OrdineFresco>.Copy(o);
                    copy.DataOrdine = a.Date + o.DataOrdine.TimeOfDay;
                    moved += ordini.Replace(copy) ? 1 : 0;
                }
            return $"{moved} ordini spostati al {Reports.D(a)}";
        });
    }
}
