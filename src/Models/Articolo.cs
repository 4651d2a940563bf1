/*
 * Describes an article stored in the "Articoli" table through data-annotation mappings, and
 * converts it into a MAGART record. ToMAGART copies the article's own fields, takes two extra
 * prices from the Listino objects it is given, and fills every other MAGART field with an empty
 * string, zero or a fixed value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models;

[Table("Articoli")]
public class Articolo
{
    [Required]
    [Key]
    public string ID { get; set; } = string.Empty;
    [Required]
    public string Descrizione { get; set; }
    public string Aggiuntiva { get; set; }
    public string HTMLDescription { get; set; }
    public string IDUm1 { get; set; }
    public string OpUM1UM2 { get; set; } = "M";
    public double CoeffUM1UM2 { get; set; } = 1;
    public string IDUm2 { get; set; }
    /// <summary>
    /// The database column name contains spaces, so it differs from the property name; renaming the
    /// property does not change which column it maps to.
    /// </summary>
    [Column("Fornitore Abituale")]
    public string Fornitore { get; set; } = string.Empty;
    public string IDTipoIVA { get; set; }
    [Column("Prezzo Base")]
    public decimal PrezzoBase { get; set; }
    [Column("Sconto Base 1")]
    public decimal ScontoBase1 { get; set; }
    [Column("Sconto Base 2")]
    public decimal ScontoBase2 { get; set; }
    [Column("Sconto Base 3")]
    public decimal ScontoBase3 { get; set; }
    [Column("Costo Base")]
    public decimal CostoBase { get; set; }
    public string IDClasseSconto1 { get; set; }
    public string IDClasseSconto2 { get; set; }
    public string IDClasseSconto3 { get; set; }
    public string Categoria1 { get; set; } = "ND";
    public string Categoria2 { get; set; } = "ND";
    public string Categoria3 { get; set; } = "ND";
    public string Categoria4 { get; set; } = "ND";
    public double PzConf { get; set; } = 1;
    public string chkPzConf { get; set; } = "N";
    /// <summary>
    /// lc12.Prezzo goes into Listino8 and lc35.Prezzo into Listino9. Both arguments are
    /// dereferenced, so passing null throws a NullReferenceException. Null string fields become
    /// empty strings.
    /// </summary>
    public MAGART ToMAGART(Models.Listino lc12, Models.Listino lc35) => new MAGART
    {
        CODICE = ID,
        Variante1 = string.Empty,
        Variante2 = string.Empty,
        Descrizione = Descrizione ?? string.Empty,
        UnitaMisura = IDUm1 ?? string.Empty,
        GruppoMagazzino = string.Empty,
        Listino1 = PrezzoBase,
        Listino2 = decimal.Zero,
        Listino3 = decimal.Zero,
        Listino4 = decimal.Zero,
        Listino5 = decimal.Zero,
        Listino6 = decimal.Zero,
        Listino7 = decimal.Zero,
        Listino8 = lc12.Prezzo,
        Listino9 = lc35.Prezzo,
        CodiceIVA = IDTipoIVA ?? string.Empty,
        Sconto1 = ScontoBase1.ToString(),
        Sconto2 = ScontoBase2.ToString(),
        Sconto3 = ScontoBase3.ToString(),
        Barcode = string.Empty,
        UnitaMisura1 = IDUm2 ?? string.Empty,
        UnitaMisura2 = string.Empty,
        UnitaMisura3 = string.Empty,
        Fattore1 = decimal.Parse(CoeffUM1UM2.ToString()),
        Fattore2 = decimal.Zero,
        Fattore3 = decimal.Zero,
        CodiceCessionario = string.Empty,
        Pt1AR_LIST = string.Empty,
        Pt2AR_LIST = string.Empty,
        Pt3AR_LIST = string.Empty,
        Pt4AR_LIST = string.Empty,
        Pt5AR_LIST = string.Empty,
        Pt6AR_LIST = string.Empty,
        Pt7AR_LIST = string.Empty,
        FlagOmagiabile = string.Empty,
        TipoOmaggio = "O",
        Quadratura = decimal.Zero,
        NoPezzoZero = 0,
        GestioneLotti = 1,
        GestioneVariante1 = 0,
        GestioneVariante2 = 0,
        CodiceMacchinario = string.Empty,
        Pag3060 = 0,
        DescrGruppo1 = string.Empty,
        DescrGruppo2 = string.Empty,
        Classe = string.Empty,
        Peso = decimal.Zero,
        StampaNotePiede = 0,
        uid_fatture_cloud = string.Empty,
        ShelfLife = 0,
        TipoArticolo = string.Empty,
        Modello = string.Empty,
        GestioneMacchinario = 0,
        ArticoloNonVendibile = 0
    };
}
