// Stand-in for the separate data API service, kept in memory: master data (agents with their
// advances, balances, counts and stock; articles; customers and addresses; suppliers; carriers;
// price lists). The list filters read "**" / "*ALL*" as "every code".
using Microsoft.AspNetCore.Http.HttpResults;
using Models;

namespace DataApi;

public static class AnagraficheRoutes
{
    public static void MapAnagrafiche(this WebApplication app, Store store)
    {
        var agenti = store.Define<Agente>(a => [a.Codice]);
        app.MapTable(agenti, "api/Agenti", "{codice}");
        // OK_CHECK also tells, per agent, whether it has sales DDTs dated yesterday.
        app.MapGet("api/Agenti/GetAll/{check}", (string check) =>
        {
            var list = agenti.List();
            if (!Api.Is(check, "OK_CHECK")) return list;
            var ieri = DateTime.Today.AddDays(-1);
            lock (store.Gate)
                foreach (var a in list)
                    a.ExistYesterdayDDTs = store.Of<DDTVendita>().Rows.Any(d => Api.Is(d.CodiceAgente, a.Codice) && d.Data.Date == ieri);
            return list;
        });

        var anticipi = store.Define<Anticipo>(a => [a.IDAnticipo]);
        anticipi.OnAdd = a => a.IDAnticipo = anticipi.Next(x => x.IDAnticipo);
        app.MapTable(anticipi, "api/Anticipi", "{id}");
        app.MapGet("api/Anticipi/{agente}/{dal}/{al}", (string agente, DateTime dal, DateTime al) =>
            anticipi.List(a => Api.Is(a.CodiceAgente, agente) && Api.Within(a.DataAnticipo, dal, al)));

        var saldi = store.Define<SaldoAgente>(s => [s.CodiceAgente, s.Anno, s.Mese]);
        app.MapTable(saldi, "api/SaldiAgenti", "{agente}/{anno}/{mese}");
        app.MapGet("api/SaldiAgenti/{agente}/{anno}", (string agente, int anno) =>
            saldi.List(s => Api.Is(s.CodiceAgente, agente) && s.Anno == anno).OrderBy(s => s.Mese).ToList());

        var articoli = store.Define<Articolo>(a => [a.ID]);
        app.MapTable(articoli, "api/Articoli", "{id}");
        app.MapGet("api/Articoli/GetAll/{fornitore}", (string fornitore) =>
            articoli.List(a => Api.Any(fornitore) || Api.Is(a.Fornitore, fornitore)));

        // A fresh article belongs to the supplier of the article it refers to (RifProdotto).
        var freschi = store.Define<ArticoloFresco>(a => [a.Codice]);
        app.MapTable(freschi, "api/ArticoliFresco", "{codice}");
        app.MapGet("api/ArticoliFresco/GetAll/{fornitore}", (string fornitore) =>
            freschi.List(a => Api.Any(fornitore) || Api.Is(articoli.Find(a.RifProdotto)?.Fornitore, fornitore)));

        var spesa = store.Define<ArticoloSpesa>(a => [a.IDArticolo, a.Variante],
            a => a.DescrizioneArticolo = articoli.Find(a.IDArticolo)?.Descrizione ?? a.DescrizioneArticolo);
        app.MapTable(spesa, "api/ArticoliSpesa", "{articolo}/{variante}");
        app.MapGet("api/ArticoliSpesa/GetAll", () => spesa.List());

        var inventari = store.Define<ArticoloInventario>(i => [i.IDMagazzino, i.IDArticolo, i.Data], i =>
        {
            if (articoli.Find(i.IDArticolo) is not { } a) return;
            i.DescrizioneArticolo = a.Descrizione ?? "";
            i.AggiuntivaArticolo = a.Aggiuntiva ?? "";
        });
        app.MapTable(inventari, "api/ArticoliInventario", "{magazzino}/{articolo}/{data}");
        app.MapGet("api/ArticoliInventario/GetArticoliInventario/{agente}/{dal}/{al}", (string agente, DateTime dal, DateTime al) =>
            inventari.List(i => Api.Is(i.IDMagazzino, agente) && Api.Within(i.Data, dal, al)));

        // Stock rows are written by the stock recalculation; here they are only listed.
        var esistenze = store.Define<ArticoloEsistenza>(e => [e.IDMagazzino, e.IDArticolo],
            e => e.Art = articoli.Find(e.IDArticolo) ?? e.Art);
        app.MapGet("api/ArticoliEsistenza/GetArticoliEsistenza/{agente}/{soloPositivi}", (string agente, bool soloPositivi) =>
            esistenze.List(e => Api.Is(e.IDMagazzino, agente) && (!soloPositivi || e.EsistenzaUM1 > 0)));

        var listini = store.Define<Listino>(l => [l.IDListino, l.IDArticolo, l.Scaglione],
            l => l.Articolo = articoli.Find(l.IDArticolo) ?? l.Articolo ?? new());
        var testate = store.Define<TestataListino>(t => [t.IDListino]);
        // The lists a user works on: user "0" (or "*ALL*") means every list, else the user's own.
        HashSet<string> ListsOf(string utente) => testate.Rows
            .Where(t => utente == "0" || Api.Any(utente) || Api.Is(t.IDAgente, utente))
            .Select(t => t.IDListino).ToHashSet(StringComparer.OrdinalIgnoreCase);

        app.MapTable(testate, "api/TestateListini", "{id}",
            afterDelete: t => listini.RemoveAll(l => Api.Is(l.IDListino, t.IDListino)));
        // Filter "user|text": the user's lists whose code or description contains the text.
        app.MapGet("api/TestateListini/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var testo = f.Length > 1 ? f[1] : "";
            lock (store.Gate)
            {
                var own = ListsOf(f[0]);
                return testate.List(t => own.Contains(t.IDListino) && (testo == ""
                    || t.IDListino.Contains(testo, StringComparison.OrdinalIgnoreCase)
                    || (t.Descrizione ?? "").Contains(testo, StringComparison.OrdinalIgnoreCase)));
            }
        });

        app.MapTable(listini, "api/Listini", "{id}/{articolo}/{scaglione}", Crud.Get | Crud.Add | Crud.Delete);
        app.MapGet("api/Listini/{id?}", (string? id) => listini.List(l => Api.Is(l.IDListino, id)));
        // With ModificaInTuttiIListini the same article in the user's other lists gets the change
        // VariazionePercentuale (%) and then VariazioneImporto on its price.
        app.MapPut("api/Listini/{id}/{articolo}/{scaglione}/{utente}", (string id, string articolo, string scaglione, string utente, Listino row) =>
        {
            lock (store.Gate)
            {
                var result = Api.Update(listini, row, [id, articolo, scaglione]);
                if (result is not Ok<Listino> || !row.ModificaInTuttiIListini) return result;
                var own = ListsOf(utente);
                var rows = listini.Rows;
                for (var i = 0; i < rows.Count; i++)
                {
                    if (!Api.Is(rows[i].IDArticolo, row.IDArticolo) || Api.Is(rows[i].IDListino, row.IDListino) || !own.Contains(rows[i].IDListino)) continue;
                    var changed = Table<Listino>.Copy(rows[i]);
                    changed.Prezzo = Math.Round(changed.Prezzo * (1 + row.VariazionePercentuale / 100) + row.VariazioneImporto, 4);
                    rows[i] = changed;
                }
                return result;
            }
        });
        // Removes the article from every list of the user; answers the first row removed.
        app.MapDelete("api/Listini/RemoveInAllListini/{articolo}/{utente}", (string articolo, string utente) =>
        {
            lock (store.Gate)
            {
                var own = ListsOf(utente);
                var removed = listini.Rows.Where(l => Api.Is(l.IDArticolo, articolo) && own.Contains(l.IDListino)).ToList();
                if (removed.Count == 0) return Api.NotFound;
                listini.RemoveAll(removed.Contains);
                return Results.Ok(listini.Out(removed[0]));
            }
        });

        var indirizzi = store.Define<ClienteIndirizzo>(i => [i.CodiceCliente, i.CodiceIndirizzo]);
        app.MapTable(indirizzi, "api/ClientiIndirizzi", "{cliente}/{indirizzo}");
        app.MapGet("api/ClientiIndirizzi/GetByCliente/{cliente}", (string cliente) =>
            indirizzi.List(i => Api.Is(i.CodiceCliente, cliente)));

        var clienti = store.Define<Cliente>(c => [c.Codice], c =>
        {
            c.Indirizzi = indirizzi.List(i => Api.Is(i.CodiceCliente, c.Codice));
            c.DescrizioneListino = testate.Find(c.IDListino)?.Descrizione ?? c.DescrizioneListino;
        });
        app.MapTable(clienti, "api/Clienti", "{codice}", Crud.Keyed);
        app.MapGet("api/Clienti/GetAll/{agente}", (string agente) =>
            clienti.List(c => Api.Any(agente) || Api.Is(c.Agente, agente)));

        // GetAll/S lists only the suppliers of fresh products (Testo1 "S"); N and ** list all.
        var fornitori = store.Define<Fornitore>(f => [f.Codice]);
        app.MapTable(fornitori, "api/Fornitori", "{codice}");
        app.MapGet("api/Fornitori/GetAll/{fresco}", (string fresco) =>
            fornitori.List(f => !Api.Is(fresco, "S") || f.Testo1 == "S"));

        app.MapTable(store.Define<Corriere>(c => [c.Codice]), "api/Corrieri", "{codice}", Crud.All);
    }
}
