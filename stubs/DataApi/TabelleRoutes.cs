// Stand-in for the separate data API service, kept in memory: the small tables (banks, customer
// categories, stock reasons, payment terms) and the generic records (DatiGenerici, keyed by table
// and code: GruppiAgenti, FasceOrarie/ORDINIFRESCO, ...).
using Models;

namespace DataApi;

public static class TabelleRoutes
{
    public static void MapTabelle(this WebApplication app, Store store)
    {
        app.MapTable(store.Define<Banca>(b => [b.Codice]), "api/Banche", "{codice}", Crud.All);
        app.MapTable(store.Define<CategoriaClienti>(c => [c.Codice]), "api/CategorieClienti", "{codice}", Crud.All);
        app.MapTable(store.Define<CausaleMagazzino>(c => [c.Codice]), "api/CausaliMagazzino", "{codice}", Crud.All);
        app.MapTable(store.Define<CondizionePagamento>(c => [c.Codice]), "api/CondizioniPagamento", "{codice}", Crud.All);

        var dati = store.Define<DatoGenerico>(d => [d.Tabella, d.Codice]);
        app.MapTable(dati, "api/DatiGenerici", "{tabella}/{codice}");
        app.MapGet("api/DatiGenerici/{tabella}", (string tabella) => dati.List(d => Api.Is(d.Tabella, tabella)));
    }
}
