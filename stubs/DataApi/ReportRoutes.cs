// Stand-in for the separate data API service, kept in memory: the reports. Each lists the stored
// records its page asks for (codes, from/to dates yyyy-MM-dd, flags) in the one layout of
// Reports.Pdf and answers the PDF as base64 text.
using Models;
using static DataApi.Reports;

namespace DataApi;

public static class ReportRoutes
{
    record Vendita(DateTime Data, string Agente, double Venduto, double Costo, double CostoBase);

    static string Sconti(params double?[] sconti) => string.Join(" + ", sconti.Where(s => s is > 0).Select(s => N(s!.Value)));

    static string Periodo(DateTime dal, DateTime al) => $"dal {D(dal)} al {D(al)}";

    static readonly string[] Mesi = ["Gen", "Feb", "Mar", "Apr", "Mag", "Giu", "Lug", "Ago", "Set", "Ott", "Nov", "Dic"];

    public static void MapReports(this WebApplication app, Store store)
    {
        var agenti = store.Of<Agente>();
        var articoli = store.Of<Articolo>();
        var fornitori = store.Of<Fornitore>();
        var documenti = store.Of<DocumentoAgente>();
        var ordini = store.Of<OrdineFresco>();
        string Agente(string codice) => Api.Any(codice) ? "tutti" : $"{codice} {agenti.Find(codice)?.RagioneSociale}";
        string Fornitore(string codice) => Api.Any(codice) ? "tutti" : $"{codice} {fornitori.Find(codice)?.RagioneSociale}";

        // ---- Agents
        app.MapGet("api/Agenti/GetListReport/PDF", () => Pdf("Elenco Agenti", "Tutti gli agenti",
            ["Codice", "Ragione sociale", "Indirizzo", "CAP", "Località", "Prov.", "Partita IVA", "Telefono", "E-mail"],
            agenti.List().OrderBy(a => a.Codice).Select(a => new[] { a.Codice, a.RagioneSociale, a.Indirizzo, a.CAP, a.Localita, a.Provincia, a.PartitaIVA, a.Telefono, a.EMail })));

        // Per chosen agent ("A|B"): balance before the period, unpaid documents and advances in it, closing balance.
        app.MapGet("api/Agenti/GetECSintetico/{codici}/{dal}/{al}/PDF", (string codici, DateTime dal, DateTime al) =>
            Pdf("Estratto conto sintetico agenti", $"Agenti: {codici.Replace("|", ", ")} - periodo {Periodo(dal, al)}",
                ["Agente", "Ragione sociale", "Saldo iniziale", "Documenti", "Anticipi", "Saldo finale"],
                codici.Split('|').Select(c =>
                {
                    var iniziale = Calcoli.Saldo(store, c, dal.AddDays(-1));
                    var (doc, ant) = Calcoli.Movimenti(store, c, dal, al);
                    return new[] { c, agenti.Find(c)?.RagioneSociale, N(iniziale), N(doc), N(ant), N(iniziale + doc - ant) };
                })));

        // Per line of the agent's documents: sold at the article's base price with its discounts
        // (Venduto), charged to the agent (Costo = the line's goods value), and the article's cost.
        List<Vendita> Vendite(string agente, DateTime dal, DateTime al)
        {
            lock (store.Gate)
                return documenti.Rows.Where(d => (Api.Any(agente) || Api.Is(d.CodiceAgente, agente)) && Api.Within(d.Data, dal, al))
                    .SelectMany(d => d.Righe.Where(r => r.TipoRiga == "I").Select(r =>
                    {
                        var a = articoli.Find(r.IDArticolo) ?? new Articolo();
                        var q = Calcoli.InUM1(a, r.IDUm, r.Quantita);
                        return new Vendita(d.Data, d.CodiceAgente,
                            q * (double)a.PrezzoBase * (1 - (double)a.ScontoBase1 / 100) * (1 - (double)a.ScontoBase2 / 100) * (1 - (double)a.ScontoBase3 / 100),
                            r.Quantita * r.Prezzo * (1 - r.Sc1 / 100) * (1 - r.Sc2 / 100) * (1 - r.Sc3 / 100),
                            q * (double)a.CostoBase);
                    })).ToList();
        }

        // Per year of the period: sold (V) and cost (C) per month, and the year's total.
        app.MapGet("api/Agenti/GetReportStatistica/{agente}/{dal}/{al}/PDF", (string agente, DateTime dal, DateTime al) =>
        {
            var rows = new List<string?[]>();
            foreach (var anno in Vendite(agente, dal, al).GroupBy(v => v.Data.Year).OrderBy(g => g.Key))
                foreach (var (tipo, valore) in new (string, Func<Vendita, double>)[] { ("V", v => v.Venduto), ("C", v => v.Costo) })
                    rows.Add([$"{anno.Key}", tipo, .. Enumerable.Range(1, 12).Select(m => N(anno.Where(v => v.Data.Month == m).Sum(valore))), N(anno.Sum(valore))]);
            return Pdf($"Statistica vendite agente {Agente(agente)}", $"Periodo {Periodo(dal, al)} - V = venduto a prezzo di listino, C = costo addebitato all'agente",
                ["Anno", "Tipo", .. Mesi, "Totale"], rows);
        });

        // Per agent: sold, its share of the total, cost, margin, margin %, and the margin over the articles' cost.
        app.MapGet("api/Agenti/GetReportProspetto/{agente}/{dal}/{al}/PDF", (string agente, DateTime dal, DateTime al) =>
        {
            var vendite = Vendite("**", dal, al);
            var totale = vendite.Sum(v => v.Venduto);
            var rows = vendite.Where(v => Api.Any(agente) || Api.Is(v.Agente, agente)).GroupBy(v => v.Agente, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key).Select(g =>
            {
                var (venduto, costo, costoBase) = (g.Sum(v => v.Venduto), g.Sum(v => v.Costo), g.Sum(v => v.CostoBase));
                return new[] { g.Key, agenti.Find(g.Key)?.RagioneSociale, N(venduto), N(totale == 0 ? 0 : venduto / totale * 100) + "%", N(costo),
                    N(venduto - costo), N(venduto == 0 ? 0 : (venduto - costo) / venduto * 100) + "%", N(costo - costoBase) };
            });
            return Pdf($"Prospetto venduto agente {Agente(agente)}", $"Periodo {Periodo(dal, al)}",
                ["Agente", "Ragione sociale", "Venduto", "% venduto", "Costo", "Margine", "% margine", "Margine VELVIMEX"], rows);
        });

        // ---- Stock, stock counts, articles, movements
        app.MapGet("api/ArticoliEsistenza/GetEsistenzaValorizzata/{agente}/{soloPositivi}", (string agente, bool soloPositivi) =>
        {
            var rows = store.Of<ArticoloEsistenza>().List(e => Api.Is(e.IDMagazzino, agente) && (!soloPositivi || e.EsistenzaUM1 > 0)).OrderBy(e => e.IDArticolo).ToList();
            return Pdf($"Esistenza valorizzata agente {Agente(agente)}", soloPositivi ? "Solo esistenze maggiori di zero" : "Tutte le esistenze",
                ["Articolo", "Descrizione", "UM", "Esistenza", "Prezzo", "Sconti", "Valore"],
                rows.Select(e => new[] { e.IDArticolo, e.Descrizione, e.IDUm1, N(e.EsistenzaUM1, 3), N(e.PrezzoBase, 4), e.Sconti, N(e.Valore) })
                    .Append(["", "TOTALE", "", "", "", "", N(rows.Sum(e => e.Valore))]));
        });

        // What the agent holds, in both units, to load on the van.
        app.MapGet("api/ArticoliEsistenza/GetListaCarico/{agente}", (string agente) =>
            Pdf($"Lista di carico agente {Agente(agente)}", "Articoli con esistenza maggiore di zero",
                ["Articolo", "Descrizione", "UM", "Quantità", "UM 2", "Quantità UM 2"],
                store.Of<ArticoloEsistenza>().List(e => Api.Is(e.IDMagazzino, agente) && e.EsistenzaUM1 > 0).OrderBy(e => e.IDArticolo)
                    .Select(e => new[] { e.IDArticolo, e.Descrizione, e.IDUm1, N(e.EsistenzaUM1, 3), e.IDUm2, string.IsNullOrEmpty(e.IDUm2) ? "" : N(e.EsistenzaUM2, 3) })));

        app.MapGet("api/ArticoliInventario/GetListaInventario/{agente}/{dal}/{al}", (string agente, DateTime dal, DateTime al) =>
            Pdf($"Inventario agente {Agente(agente)}", $"Periodo {Periodo(dal, al)}",
                ["Data", "Articolo", "Descrizione", "Aggiuntiva", "UM", "Quantità"],
                store.Of<ArticoloInventario>().List(i => Api.Is(i.IDMagazzino, agente) && Api.Within(i.Data, dal, al)).OrderBy(i => i.Data).ThenBy(i => i.IDArticolo)
                    .Select(i => new[] { D(i.Data), i.IDArticolo, i.DescrizioneArticolo, i.AggiuntivaArticolo, i.IDUm, N(i.Saldo, 3) })));

        app.MapGet("api/Articoli/GetListReport/{fornitore}/PDF", (string fornitore) =>
            Pdf("Elenco Articoli", $"Fornitore: {Fornitore(fornitore)}",
                ["Codice", "Descrizione", "UM", "Fornitore", "IVA", "Prezzo base", "Sconti", "Costo base"],
                articoli.List(a => Api.Any(fornitore) || Api.Is(a.Fornitore, fornitore)).OrderBy(a => a.ID)
                    .Select(a => new[] { a.ID, a.Descrizione, a.IDUm1, a.Fornitore, a.IDTipoIVA, N(a.PrezzoBase, 4),
                        Sconti((double)a.ScontoBase1, (double)a.ScontoBase2, (double)a.ScontoBase3), N(a.CostoBase, 4) })));

        app.MapGet("api/MovimentiMagazzino/GetListReport/{agente}/{dal}/{al}/PDF", (string agente, DateTime dal, DateTime al) =>
            Pdf($"Movimenti di magazzino agente {Agente(agente)}", $"Periodo {Periodo(dal, al)}",
                ["N.", "Data", "Causale", "Tipo", "Articolo", "Descrizione", "UM", "Quantità"],
                store.Of<MovimentoMagazzino>().List(m => Api.Is(m.IDMagazzino, agente) && Api.Within(m.Data, dal, al)).OrderBy(m => m.Data).ThenBy(m => m.ID)
                    .Select(m => new[] { $"{m.ID}", D(m.Data), $"{m.CodiceCausale} {m.DescrizioneCausale}", m.TipoCausale, m.IDArticolo,
                        string.IsNullOrEmpty(m.DescrizioneArticolo) ? m.Articolo.Descrizione : m.DescrizioneArticolo, m.UM, N(m.Qta, 3) })));

        // ---- DDT (one document: its lines with their discounted amounts, then the totals of those)
        IResult Ddt(string title, string filter, IEnumerable<(string? Articolo, string? Descrizione, string? UM, double Qta, double Prezzo, double[] Sconti, double IVA)> righe)
        {
            var rows = righe.Select(r => (Riga: r, Importo: Math.Round(r.Sconti.Aggregate(r.Qta * r.Prezzo, (v, s) => v * (1 - s / 100)), 2))).ToList();
            var merce = rows.Sum(r => r.Importo);
            var iva = Math.Round(rows.Sum(r => r.Importo * r.Riga.IVA / 100), 2);
            return Pdf(title, filter, ["Articolo", "Descrizione", "UM", "Quantità", "Prezzo", "Sconti", "IVA %", "Importo"],
                rows.Select(x => new[] { x.Riga.Articolo, x.Riga.Descrizione, x.Riga.UM, N(x.Riga.Qta, 3), N(x.Riga.Prezzo, 4),
                        Sconti(x.Riga.Sconti.Select(s => (double?)s).ToArray()), N(x.Riga.IVA), N(x.Importo) })
                    .Append(["", "Totale merce", "", "", "", "", "", N(merce)]).Append(["", "Totale IVA", "", "", "", "", "", N(iva)])
                    .Append(["", "Totale documento", "", "", "", "", "", N(merce + iva)]));
        }

        app.MapGet("api/DDTVendita/GetReportDDT/{anno}/{numero}", (string anno, string numero) =>
            store.Of<DDTVendita>().Get(anno, numero) is not { } d ? Api.NotFound : Ddt($"DDT di vendita n. {d.Numero}/{d.Anno} del {D(d.Data)}",
                $"Cliente: {d.CodiceCliente} {d.Cliente?.RagioneSociale} {d.Cliente?.Indirizzo} {d.Cliente?.CAP} {d.Cliente?.Localita}\n" +
                $"Agente: {d.CodiceAgente} {d.Agente?.RagioneSociale} - Colli: {d.Colli} - Aspetto beni: {d.AspettoBeni} - Trasporto a cura: {d.TrasportoACura}",
                d.Righe.Where(r => r.TipoRiga == "I").Select(r => ((string?)r.IDArticolo, (string?)r.Descrizione, (string?)r.IDUm, r.Quantita, r.Prezzo, new[] { r.ScL1, r.ScL2, r.ScL3 }, r.IVA))));

        app.MapGet("api/DDTFornitori/GetReportDDT/{anno}/{numero}", (string anno, string numero) =>
            store.Of<DDTFornitore>().Get(anno, numero) is not { } d ? Api.NotFound : Ddt($"DDT fornitore n. {d.Numero}/{d.Anno} del {D(d.Data)}",
                $"Fornitore: {d.CodiceFornitore} {d.Fornitore?.RagioneSociale} - Rif. DDT fornitore: {d.RifNumeroDDTFornitore}",
                d.Righe.Where(r => r.TipoRiga == "I").Select(r => ((string?)r.IDArticolo, (string?)r.Descrizione, (string?)r.IDUm, r.Quantita, r.Prezzo, Array.Empty<double>(), r.IVA))));

        app.MapGet("api/DDTReso/GetReportDDT/{anno}/{numero}", (string anno, string numero) =>
            store.Of<DDTReso>().Get(anno, numero) is not { } d ? Api.NotFound : Ddt($"DDT di reso n. {d.Numero}/{d.Anno} del {D(d.Data)}",
                $"Fornitore: {d.CodiceFornitore} {d.Fornitore?.RagioneSociale} - Colli: {d.Colli} - Corriere: {d.Corriere} - Trasporto a cura: {d.TrasportoACura}",
                d.Righe.Where(r => r.TipoRiga == "I").Select(r => (r.IDArticolo, r.Descrizione, r.IDUm, r.Quantita, r.Prezzo, new[] { r.ScL1, r.ScL2, r.ScL3 }, r.IVA))));

        // ---- Sales summaries (same filters as the grids)
        app.MapGet("api/DDTVendita/GetReportVenditeGiornaliereVELVIMEX/{**filtro}", (string filtro) =>
        {
            var f = filtro.Split('/');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return Pdf("Riepilogo venduto per cliente", $"Agente: {Agente(f[0])} - articolo: {(f[3] == "" ? "tutti" : $"{f[3]} {articoli.Find(f[3])?.Descrizione}")} - periodo {Periodo(dal, al)}",
                ["Cliente", "Quantità"], Calcoli.VenditeGiornaliere(store, f[0], dal, al, f[3], Api.Is(f[4], "S")).Select(v => new[] { v.Cliente, N(v.Quantita) }));
        });

        app.MapGet("api/DocumentiAgenti/GetReportRiepilogoVenduto/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return Pdf("Vendite giornaliere agenti", $"Articolo: {(f[0] == "" ? "tutti" : $"{f[0]} {articoli.Find(f[0])?.Descrizione}")} - periodo {Periodo(dal, al)}",
                ["Agente", "Quantità"], Calcoli.RiepilogoVenduto(store, f[0], dal, al, f[3]).Select(v => new[] { v.Agente, N(v.Quantita) }));
        });

        // ---- Shopping list, price list
        app.MapGet("api/ListeSpesa/GetReport/{utente}/{agente}", (string utente, string agente) =>
            store.Of<ListaSpesa>().Get(agente) is not { } l ? Api.NotFound : Pdf($"Lista della spesa agente {Agente(agente)}",
                $"{(l.fDefinitivo ? "Definitiva" : "Provvisoria")} - stampata da {utente}",
                ["Articolo", "Descrizione", "Variante", "UM", "Quantità", "Confezioni"],
                l.Righe.Select(r => new[] { r.IDArticolo, r.Descrizione, r.Variante, r.IDUm, N(r.Quantita, 3), N(r.Confezioni, 0) })));

        app.MapGet("api/Listini/GetListiniReport/{utente}/{id}/PDF", (string utente, string id) =>
            store.Of<TestataListino>().Get(id) is not { } t ? Api.NotFound : Pdf($"Listino {t.IDListino} {t.Descrizione}",
                $"Agente: {Agente(t.IDAgente)} - stampato da {utente}",
                ["Articolo", "Descrizione", "Scaglione", "Prezzo", "Sconti", "Qtà minima", "IVA"],
                store.Of<Listino>().List(l => Api.Is(l.IDListino, id)).OrderBy(l => l.IDArticolo).ThenBy(l => l.Scaglione)
                    .Select(l => new[] { l.IDArticolo, l.DescrizioneArticolo, l.Scaglione == 999999 ? "" : N(l.Scaglione, 0), N(l.Prezzo, 4),
                        Sconti(l.ScL1, l.ScL2, l.ScL3, l.ScL4, l.ScL5), l.QtaMinima is { } q ? N(q, 0) : "", l.IDTipoIVA })));

        // ---- Fresh orders
        app.MapGet("api/OrdiniFresco/GetReportAgente/{utente}/{id}", (string utente, string id) =>
            ordini.Get(id) is not { } o ? Api.NotFound : Pdf($"Ordine fresco agente {Agente(o.CodiceAgente)}",
                $"Fornitore: {Fornitore(o.CodiceFornitore)} - data ordine {D(o.DataOrdine)} - stampato da {utente}",
                ["Prodotto", "Descrizione", "Quantità"],
                o.Righe.Select(r => new[] { r.CodiceProdottoFresco, r.Articolo?.Descrizione, N(r.Quantita, 3) })));

        List<OrdineFresco> OrdiniDelGiorno(string fornitore, DateTime data) =>
            ordini.List(o => Api.Is(o.CodiceFornitore, fornitore) && o.DataOrdine.Date == data.Date);

        // The day's orders to the supplier, summed per fresh product.
        app.MapGet("api/OrdiniFresco/GetReportFornitore/{fornitore}/{data}", (string fornitore, DateTime data) =>
            Pdf($"Ordine fresco al fornitore {Fornitore(fornitore)}", $"Data ordine {D(data)}",
                ["Prodotto", "Descrizione", "Quantità"],
                OrdiniDelGiorno(fornitore, data).SelectMany(o => o.Righe).GroupBy(r => r.CodiceProdottoFresco, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key)
                    .Select(g => new[] { g.Key, g.First().Articolo?.Descrizione, N(g.Sum(r => r.Quantita), 3) })));

        // The same orders as a grid: one row per fresh product, one column per agent, and the total.
        app.MapGet("api/OrdiniFresco/GetPivotFornitore/{fornitore}/{data}", (string fornitore, DateTime data) =>
        {
            var list = OrdiniDelGiorno(fornitore, data);
            var codici = list.Select(o => o.CodiceAgente).Distinct(StringComparer.OrdinalIgnoreCase).Order().ToList();
            var righe = list.SelectMany(o => o.Righe.Select(r => (o.CodiceAgente, Riga: r)));
            return Pdf($"Prospetto ordini fresco fornitore {Fornitore(fornitore)}",
                $"Data ordine {D(data)} - agenti: {string.Join(", ", codici.Select(c => $"{c} {agenti.Find(c)?.RagioneSociale}"))}",
                ["Prodotto", "Descrizione", .. codici, "Totale"],
                righe.GroupBy(x => x.Riga.CodiceProdottoFresco, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key)
                    .Select(g => new[] { g.Key, g.First().Riga.Articolo?.Descrizione }
                        .Concat(codici.Select(c => g.Where(x => Api.Is(x.CodiceAgente, c)).Sum(x => x.Riga.Quantita)).Select(q => q == 0 ? "" : N(q, 3)))
                        .Append(N(g.Sum(x => x.Riga.Quantita), 3)).ToArray()));
        });
    }
}
