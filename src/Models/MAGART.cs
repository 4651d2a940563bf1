/*
 * Holds one article as a plain property bag with no key, table or validation attributes, so it
 * describes a data shape rather than a mapped table. Text properties start as empty strings and
 * numeric ones at 0, so a record built by setting only a few fields still has a value everywhere.
 */
namespace Models
{
    /// <summary>
    /// Article record in the layout of the handheld (ZIPPY) MAGART table, built by
    /// Articolo.ToMAGART.
    /// </summary>
    public class MAGART
    {
        public string CODICE { get; set; } = string.Empty;
        public string Variante1 { get; set; } = string.Empty;
        public string Variante2 { get; set; } = string.Empty;
        public string Descrizione { get; set; } = string.Empty;
        public string UnitaMisura { get; set; } = string.Empty;
        public string GruppoMagazzino { get; set; } = string.Empty;
        /// <summary>
        /// Nine Listino slots, all decimal; a slot that is never assigned stays at 0 rather than
        /// being absent.
        /// </summary>
        public decimal Listino1 { get; set; }
        public decimal Listino2 { get; set; }
        public decimal Listino3 { get; set; }
        public decimal Listino4 { get; set; }
        public decimal Listino5 { get; set; }
        public decimal Listino6 { get; set; }
        public decimal Listino7 { get; set; }
        public decimal Listino8 { get; set; }
        public decimal Listino9 { get; set; }
        public string CodiceIVA { get; set; } = string.Empty;
        /// <summary>
        /// As in ANAGRAFE, the discounts are text, so an unset discount is an empty string and no
        /// parsing happens here.
        /// </summary>
        public string Sconto1 { get; set; } = string.Empty;
        public string Sconto2 { get; set; } = string.Empty;
        public string Sconto3 { get; set; } = string.Empty;
        public string Barcode { get; set; } = string.Empty;
        /// <summary>
        /// The three unit fields sit beside three decimal Fattore fields with matching numbers;
        /// each Fattore defaults to 0 when not set.
        /// </summary>
        public string UnitaMisura1 { get; set; } = string.Empty;
        public string UnitaMisura2 { get; set; } = string.Empty;
        public string UnitaMisura3 { get; set; } = string.Empty;
        public decimal Fattore1 { get; set; }
        public decimal Fattore2 { get; set; }
        public decimal Fattore3 { get; set; }
        public string CodiceCessionario { get; set; } = string.Empty;
        public string Pt1AR_LIST { get; set; } = string.Empty;
        public string Pt2AR_LIST { get; set; } = string.Empty;
        public string Pt3AR_LIST { get; set; } = string.Empty;
        public string Pt4AR_LIST { get; set; } = string.Empty;
        public string Pt5AR_LIST { get; set; } = string.Empty;
        public string Pt6AR_LIST { get; set; } = string.Empty;
        public string Pt7AR_LIST { get; set; } = string.Empty;
        /// <summary>
        /// FlagOmagiabile and TipoOmaggio are both text here, while ANAGRAFE keeps its TipoOmaggio
        /// as an int.
        /// </summary>
        public string FlagOmagiabile { get; set; } = string.Empty;
        public string TipoOmaggio { get; set; } = string.Empty;
        public decimal Quadratura { get; set; }
        /// <summary>
        /// These settings are int rather than bool, so any integer can be carried, not only 0 and
        /// 1.
        /// </summary>
        public int NoPezzoZero { get; set; }
        public int GestioneLotti { get; set; }
        public int GestioneVariante1 { get; set; }
        public int GestioneVariante2 { get; set; }
        public string CodiceMacchinario { get; set; } = string.Empty;
        public int Pag3060 { get; set; }
        public string DescrGruppo1 { get; set; } = string.Empty;
        public string DescrGruppo2 { get; set; } = string.Empty;
        public string Classe { get; set; } = string.Empty;
        /// <summary>
        /// Peso is decimal, so weights keep exact decimal digits.
        /// </summary>
        public decimal Peso { get; set; }
        public int StampaNotePiede { get; set; }
        public string uid_fatture_cloud { get; set; } = string.Empty;
        public int ShelfLife { get; set; }
        public string TipoArticolo { get; set; } = string.Empty;
        public string Modello { get; set; } = string.Empty;
        public int GestioneMacchinario { get; set; }
        public int ArticoloNonVendibile { get; set; }
    }
}
