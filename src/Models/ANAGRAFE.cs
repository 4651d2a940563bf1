/*
 * Holds one customer as a plain property bag with no key, table or validation attributes, so it
 * describes a data shape rather than a mapped table. Every text property starts as an empty
 * string, so a new record never carries null text, while the int, decimal and bool properties
 * start at zero or false.
 */
namespace Models
{
    /// <summary>
    /// Customer record in the layout of the handheld (ZIPPY) ANAGRAFE table, built by
    /// Cliente.ToANAGRAFE.
    /// </summary>
    public class ANAGRAFE
    {
        public string CODICE { get; set; } = string.Empty;
        public string Descrizione { get; set; } = string.Empty;
        public string PartitaIVA { get; set; } = string.Empty;
        public string CodiceFiscale { get; set; } = string.Empty;
        public string Indirizzo { get; set; } = string.Empty;
        public string Cap { get; set; } = string.Empty;
        public string Localita { get; set; } = string.Empty;
        public string Provincia { get; set; } = string.Empty;
        public string Zona { get; set; } = string.Empty;
        public string Pagamento { get; set; } = string.Empty;
        /// <summary>
        /// The three discounts are text, not numbers, so an unset discount is an empty string
        /// rather than 0 and no number parsing happens in this type.
        /// </summary>
        public string Sconto1 { get; set; } = string.Empty;
        public string Sconto2 { get; set; } = string.Empty;
        public string Sconto3 { get; set; } = string.Empty;
        public string CodiceEsenzione { get; set; } = string.Empty;
        public string CodiceListino { get; set; } = string.Empty;
        public string Valuta { get; set; } = string.Empty;
        public string GruppoListino { get; set; } = string.Empty;
        public string StatoCF { get; set; } = string.Empty;
        public string CodiceAgente { get; set; } = string.Empty;
        public string Telefono { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Giro { get; set; } = string.Empty;
        /// <summary>
        /// Sequenza is an int with no nullable form, so an unset sequence reads as 0 and cannot be
        /// told apart from an explicit 0.
        /// </summary>
        public int Sequenza { get; set; }
        public string DocumentoAbituale { get; set; } = string.Empty;
        public string TipoValorizzazioneDDT { get; set; } = string.Empty;
        public string GestioneCessionario { get; set; } = string.Empty;
        public string ModificaPrezziAbilitata { get; set; } = string.Empty;
        public string ModificaScontiAbilitata { get; set; } = string.Empty;
        public string StampaPezzi { get; set; } = string.Empty;
        public string ptREFERENZE { get; set; } = string.Empty;
        public string pt1CL_LIST { get; set; } = string.Empty;
        public string pt2CL_LIST { get; set; } = string.Empty;
        public string pt3CL_LIST { get; set; } = string.Empty;
        public string pt4CL_LIST { get; set; } = string.Empty;
        public string pt5CL_LIST { get; set; } = string.Empty;
        public string pt6CL_LIST { get; set; } = string.Empty;
        public string pt7CL_LIST { get; set; } = string.Empty;
        /// <summary>
        /// TipoOmaggio is an int here but text in MAGART, so moving a value between the two records
        /// needs a conversion.
        /// </summary>
        public int TipoOmaggio { get; set; }
        public string CodiceAlias { get; set; } = string.Empty;
        /// <summary>
        /// SaldoPunti and the two POS commission fields are decimal, so they keep exact decimal
        /// digits; when unset they are 0.
        /// </summary>
        public decimal SaldoPunti { get; set; }
        public decimal PercentualeCommissioniPOS { get; set; }
        public decimal ImportoFissoCommissioniPOS { get; set; }
        public bool SplitPayment { get; set; }
        public string CodiceDestinatarioSDI { get; set; } = string.Empty;
        public string PecSDI { get; set; } = string.Empty;
        /// <summary>
        /// The coordinates are stored as text, so this type applies no number format, culture or
        /// rounding to them.
        /// </summary>
        public string Latitudine { get; set; } = string.Empty;
        public string Longitudine { get; set; } = string.Empty;
        public string FormatoTrasmissioneSDI { get; set; } = string.Empty;
        public string ModificaScontoImportoAbilitata { get; set; } = string.Empty;
        public string NomeFileLogoTesta { get; set; } = string.Empty;
        public string NomeFileLogoPiede { get; set; } = string.Empty;
    }
}
