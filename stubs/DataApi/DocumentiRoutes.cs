// Stand-in for the separate data API service, kept in memory: documents with their lines (sales,
// supplier and return DDTs, agent documents, shopping lists, fresh orders) and stock movements.
// Lines are keyed to their document when it is written; answers carry the linked customer /
// agent / supplier, the lines in NumeroRiga order and the DDT totals.
using Models;

namespace DataApi;

public static class DocumentiRoutes
{
    static (int, double, double, double) Totali(IEnumerable<(double Merce, double Iva)> righe)
    {
        var list = righe.ToList();
        var merce = Math.Round(list.Sum(r => r.Merce), 2);
        var iva = Math.Round(list.Sum(r => r.Iva), 2);
        return (list.Count, merce, iva, Math.Round(merce + iva, 2));
    }

    /// <summary>Code filter: "**", "*ALL*" or empty match every code.</summary>
    static bool Code(string filter, string? code) => Api.Any(filter) || Api.Is(code, filter);

    public static void MapDocumenti(this WebApplication app, Store store)
    {
        var agenti = store.Of<Agente>();
        var clienti = store.Of<Cliente>();
        var fornitori = store.Of<Fornitore>();
        var articoli = store.Of<Articolo>();
        var freschi = store.Of<ArticoloFresco>();

        // Sales DDTs. GetAll filter: agent|customer|from|to. The key is year + number, so the
        // agent's next number (GetLastDDTAgente + 1) follows the year's last DDT of any agent.
        var vendita = store.Define<DDTVendita>(d => [d.Anno, d.Numero], d =>
        {
            d.Cliente = clienti.Get(d.CodiceCliente) ?? d.Cliente;
            d.Agente = agenti.Find(d.CodiceAgente) ?? d.Agente;
            d.Righe = d.Righe.OrderBy(r => r.NumeroRiga).ToList();
            (d.NumeroRighe, d.TotaleMerce, d.TotaleIVA, d.TotaleDDT) = Totali(d.Righe.Select(r => (r.ImportoRiga, r.IVARiga)));
        });
        vendita.OnWrite = d => { foreach (var r in d.Righe) (r.Anno, r.Numero) = (d.Anno, d.Numero); };
        app.MapTable(vendita, "api/DDTVendita", "{anno}/{numero}");
        app.MapGet("api/DDTVendita/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[2]), Api.Day(f[3]));
            return vendita.List(d => Code(f[0], d.CodiceAgente) && Code(f[1], d.CodiceCliente) && Api.Within(d.Data, dal, al));
        });
        app.MapGet("api/DDTVendita/GetLastDDTAgente/{anno}/{agente}", (int anno, string agente) =>
        {
            lock (store.Gate) return Api.LastNumber(vendita.Rows.Where(d => d.Anno == anno).Select(d => d.Numero));
        });

        // Supplier DDTs. GetAll filter: supplier|from|to. Numbers run per year.
        var ddtFornitori = store.Define<DDTFornitore>(d => [d.Anno, d.Numero], d =>
        {
            d.Fornitore = fornitori.Find(d.CodiceFornitore) ?? d.Fornitore;
            d.Righe = d.Righe.OrderBy(r => r.NumeroRiga).ToList();
            (d.NumeroRighe, d.TotaleMerce, d.TotaleIVA, d.TotaleDDT) = Totali(d.Righe.Select(r => (r.ImportoRiga, r.IVARiga)));
        });
        ddtFornitori.OnWrite = d => { foreach (var r in d.Righe) (r.Anno, r.Numero) = (d.Anno, d.Numero); };
        app.MapTable(ddtFornitori, "api/DDTFornitori", "{anno}/{numero}");
        app.MapGet("api/DDTFornitori/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return ddtFornitori.List(d => Code(f[0], d.CodiceFornitore) && Api.Within(d.Data, dal, al));
        });
        app.MapGet("api/DDTFornitori/GetLastDDTFornitore/{anno}", (int anno) =>
        {
            lock (store.Gate) return Api.LastNumber(ddtFornitori.Rows.Where(d => d.Anno == anno).Select(d => d.Numero));
        });

        // Return DDTs to suppliers. GetAll filter: supplier|from|to. Numbers run per year.
        var reso = store.Define<DDTReso>(d => [d.Anno, d.Numero], d =>
        {
            d.Fornitore = fornitori.Find(d.CodiceFornitore) ?? d.Fornitore;
            d.Righe = d.Righe.OrderBy(r => r.NumeroRiga).ToList();
            (d.NumeroRighe, d.TotaleMerce, d.TotaleIVA, d.TotaleDDT) =
                Totali(d.Righe.Select(r => (r.Quantita * r.Prezzo, r.Quantita * r.Prezzo * r.IVA / 100)));
        });
        reso.OnWrite = d => { foreach (var r in d.Righe) (r.Anno, r.Numero) = (d.Anno, d.Numero); };
        app.MapTable(reso, "api/DDTReso", "{anno}/{numero}");
        app.MapGet("api/DDTReso/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return reso.List(d => Code(f[0], d.CodiceFornitore) && Api.Within(d.Data, dal, al));
        });
        app.MapGet("api/DDTReso/GetLastDDTReso/{anno}", (int anno) =>
        {
            lock (store.Gate) return Api.LastNumber(reso.Rows.Where(d => d.Anno == anno).Select(d => d.Numero));
        });

        // Agent documents. Numbers run per year.
        var documenti = store.Define<DocumentoAgente>(d => [d.Anno, d.Numero], d =>
        {
            d.Agente = agenti.Find(d.CodiceAgente) ?? d.Agente;
            d.Righe = d.Righe.OrderBy(r => r.NumeroRiga).ToList();
        });
        // A row marked "Ad Altro Agente" goes to the other agent's warehouse.
        documenti.OnWrite = d =>
        {
            foreach (var r in d.Righe)
            {
                (r.Anno, r.Numero) = (d.Anno, d.Numero);
                if (r.fAdAltroAgente && !string.IsNullOrEmpty(r.CodiceAltroAgente)) r.IDMagazzino = r.CodiceAltroAgente;
            }
        };
        app.MapTable(documenti, "api/DocumentiAgenti", "{anno}/{numero}", Crud.Keyed);
        app.MapGet("api/DocumentiAgenti/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return documenti.List(d => Code(f[0], d.CodiceAgente) && Api.Within(d.Data, dal, al));
        });
        app.MapGet("api/DocumentiAgenti/GetLastDocumento/{anno}", (int anno) =>
        {
            lock (store.Gate) return Api.LastNumber(documenti.Rows.Where(d => d.Anno == anno).Select(d => d.Numero));
        });

        // Shopping lists, one per agent.
        var liste = store.Define<ListaSpesa>(l => [l.CodiceAgente], l =>
        {
            l.Agente = agenti.Find(l.CodiceAgente) ?? l.Agente;
            l.Righe = l.Righe.OrderBy(r => r.NumeroRiga).ToList();
        });
        liste.OnWrite = l => { foreach (var r in l.Righe) r.CodiceAgente = l.CodiceAgente; };
        app.MapTable(liste, "api/ListeSpesa", "{agente}");
        app.MapGet("api/ListeSpesa/GetAll/{agente}", (string agente) => liste.List(l => Code(agente, l.CodiceAgente)));

        // Stock movements; the service numbers them. The warehouse is the agent's code.
        var movimenti = store.Define<MovimentoMagazzino>(m => [m.ID], m => m.Articolo = articoli.Find(m.IDArticolo) ?? m.Articolo);
        movimenti.OnAdd = m => m.ID = movimenti.Next(x => x.ID);
        app.MapTable(movimenti, "api/MovimentiMagazzino", "{id}");
        app.MapGet("api/MovimentiMagazzino/GetAll/{agente}/{dal}/{al}", (string agente, DateTime dal, DateTime al) =>
            movimenti.List(m => Api.Is(m.IDMagazzino, agente) && Api.Within(m.Data, dal, al)));

        // Fresh orders, keyed by the Guid text the page creates. GetAll filter:
        // supplier|from|to|agent; GetAllGroupByFornitore filter: supplier|day, one row per supplier.
        var ordini = store.Define<OrdineFresco>(o => [o.IDOrdine], o =>
        {
            o.Fornitore = fornitori.Find(o.CodiceFornitore) ?? o.Fornitore;
            o.Agente = agenti.Find(o.CodiceAgente) ?? o.Agente;
            o.Righe = o.Righe.OrderBy(r => r.NumeroRiga).ToList();
            foreach (var r in o.Righe) r.Articolo = freschi.Find(r.CodiceProdottoFresco) ?? r.Articolo;
        });
        ordini.OnAdd = o => { if (string.IsNullOrEmpty(o.IDOrdine)) o.IDOrdine = Guid.NewGuid().ToString(); };
        ordini.OnWrite = o => { foreach (var r in o.Righe) r.IDOrdine = o.IDOrdine; };
        app.MapTable(ordini, "api/OrdiniFresco", "{id}");
        app.MapGet("api/OrdiniFresco/GetAll/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var (dal, al) = (Api.Day(f[1]), Api.Day(f[2]));
            return ordini.List(o => Code(f[0], o.CodiceFornitore) && Api.Within(o.DataOrdine, dal, al) && Code(f[3], o.CodiceAgente));
        });
        app.MapGet("api/OrdiniFresco/GetAllGroupByFornitore/{filtro}", (string filtro) =>
        {
            var f = filtro.Split('|');
            var giorno = Api.Day(f[1]);
            return ordini.List(o => Code(f[0], o.CodiceFornitore) && o.DataOrdine.Date == giorno)
                .GroupBy(o => o.CodiceFornitore, StringComparer.OrdinalIgnoreCase)
                .Select(g => new OrdineFresco { DataOrdine = giorno, CodiceFornitore = g.First().CodiceFornitore, Fornitore = g.First().Fornitore })
                .ToList();
        });
    }
}
