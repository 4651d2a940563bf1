/*
 * Maps a customer row and adapts it to two other shapes: a DatoGenerico record carrying
 * payment-discount data, and an ANAGRAFE record. Several yes/no columns are stored as "S"/"N"
 * strings and exposed through unmapped bool wrappers. Testo1 and Valore1 are not columns.
 * ToCliente loads them from a DatoGenerico, and ToDatoGenerico writes them back, so the pair
 * round-trips those two values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("Clienti")]
    public partial class Cliente
    {
        [Required]
        [Key]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [Column("Ragione Sociale")]
        public string RagioneSociale { get; set; } = string.Empty;
        public string? Indirizzo { get; set; }
        public string? CAP { get; set; }
        public string? Localita { get; set; }
        public string? Provincia { get; set; }
        [Column("Partita IVA")]
        public string? PartitaIVA { get; set; }
        [Column("Codice Fiscale")]
        public string? CodiceFiscale { get; set; }
        public string? Telefono { get; set; }
        public string? Fax { get; set; }
        public string? EMail { get; set; }
        public string? PEC { get; set; }
        public string Pagamento { get; set; } = string.Empty;
        [Column("Categoria Cliente")]
        public string CategoriaCliente { get; set; } = string.Empty;
        /// <summary>
        /// Zona and several ID fields below start as "ND" rather than empty on a new customer.
        /// </summary>
        public string Zona { get; set; } = "ND";
        [Column("Codice Banca")]
        public string Banca { get; set; } = string.Empty;
        public string IDListino { get; set; } = string.Empty;
        [NotMapped]
        public string DescrizioneListino { get; set; } = string.Empty;
        public string IDSpedizione { get; set; } = "ND";
        public string IDConsegna { get; set; } = "ND";
        public string Agente { get; set; } = string.Empty;
        public string IDClasseSconto { get; set; } = "ND";
        public string IDClasseProvvigione { get; set; } = "ND";
        public string? CodiceSDI { get; set; }
        public string? NewsLetter { get; set; }
        /// <summary>
        /// Any stored value other than "S", including null, reads as false, and the setter always
        /// writes "S" or "N". The same rule holds for fBloccato, fPrezzoSuDDT and
        /// fAddebitoSpeseIncasso.
        /// </summary>
        [NotMapped]
        public bool fNewsLetter { get { if (NewsLetter=="S") return true; else return false; } set { if (value) NewsLetter = "S"; else NewsLetter = "N"; } }
        public string? Bloccato { get; set; }
        [NotMapped]
        public bool fBloccato { get { if (Bloccato == "S") return true; else return false; } set { if (value) Bloccato = "S"; else Bloccato = "N"; } }
        [Column("Prezzo su DDT")]
        public string? PrezzoSuDDT { get; set; }
        [NotMapped]
        public bool fPrezzoSuDDT { get { if (PrezzoSuDDT == "S") return true; else return false; } set { if (value) PrezzoSuDDT = "S"; else PrezzoSuDDT = "N"; } }
        [Column("Addebito Spese Incasso")]
        public string? AddebitoSpeseIncasso { get; set; }
        [NotMapped]
        public bool fAddebitoSpeseIncasso { get { if (AddebitoSpeseIncasso == "S") return true; else return false; } set { if (value) AddebitoSpeseIncasso = "S"; else AddebitoSpeseIncasso = "N"; } }
        public string? Password { get; set; }
        public string? CodiceB2B { get; set; }
        public string Corriere { get; set; } = string.Empty;

        /// <summary>
        /// Indirizzi starts as an empty list, so addresses can be added to a new customer without a
        /// null check.
        /// </summary>
        public virtual ICollection<ClienteIndirizzo> Indirizzi { get; set; } = new List<ClienteIndirizzo>();
    }

    public partial class Cliente
    {
        [NotMapped]
        public string? Testo1 { get; set; }
        [NotMapped]
        public double? Valore1 { get; set; }

        /// <summary>
        /// Copies only Testo1 and Valore1; Codice and Descrizione in dato are not read or checked
        /// against this customer.
        /// </summary>
        public void ToCliente(DatoGenerico dato)
        {
            this.Testo1 = dato.Testo1;
            this.Valore1 = dato.Valore1;
        }

        /// <summary>
        /// Tags the record "ClientiScontiPagamento" and puts the company name in Descrizione
        /// alongside the two unmapped values.
        /// </summary>
        public DatoGenerico ToDatoGenerico()
        {
            var dato = new DatoGenerico
            {
                Tabella = "ClientiScontiPagamento",
                Codice = Codice,
                Descrizione = RagioneSociale,
                Testo1 = this.Testo1,
                Valore1=this.Valore1
            };

            return dato;
        }

        public ANAGRAFE ToANAGRAFE()
        {
            // CODICE is Codice left-padded with zeros to six characters, followed by "00". For
            // example, "123" becomes "00012300". A code longer than six characters is not
            // shortened, so "1234567" gives "123456700". Null text fields become empty strings.
            // StatoCF is "B" when Bloccato is "S" and "A" otherwise, including null. Most
            // remaining fields get fixed values rather than customer data; for instance,
            // CodiceListino is always "1" whatever IDListino holds, and Fax, Banca and Corriere
            // are not carried over.
            return new ANAGRAFE
            {
                CODICE = Codice.PadLeft(6, '0') + "00",
                Descrizione = RagioneSociale,
                PartitaIVA = PartitaIVA ?? string.Empty,
                CodiceFiscale = CodiceFiscale ?? string.Empty,
                Indirizzo = Indirizzo ?? string.Empty,
                Cap = CAP ?? string.Empty,
                Localita = Localita ?? string.Empty,
                Provincia = Provincia ?? string.Empty,
                Zona = Zona,
                Pagamento = Pagamento,
                Sconto1 = string.Empty,
                Sconto2 = string.Empty,
                Sconto3 = string.Empty,
                CodiceEsenzione = string.Empty,
                CodiceListino = "1",
                Valuta = "EUR",
                GruppoListino = string.Empty,
                StatoCF = (Bloccato ?? "N") == "S" ? "B" : "A",
                CodiceAgente = this.Agente,
                Telefono = Telefono ?? string.Empty,
                Email = EMail ?? "",
                Giro = "1111110",
                Sequenza = 1,
                DocumentoAbituale = "BO",
                TipoValorizzazioneDDT = "C",
                GestioneCessionario = "S",
                ModificaPrezziAbilitata = "S",
                ModificaScontiAbilitata = "S",
                StampaPezzi = "S",
                ptREFERENZE = string.Empty,
                pt1CL_LIST = string.Empty,
                pt2CL_LIST = string.Empty,
                pt3CL_LIST = string.Empty,
                pt4CL_LIST = string.Empty,
                pt5CL_LIST = string.Empty,
                pt6CL_LIST = string.Empty,
                pt7CL_LIST = string.Empty,
                TipoOmaggio = 0,
                CodiceAlias = string.Empty,
                SaldoPunti = 0,
                PercentualeCommissioniPOS = 0,
                ImportoFissoCommissioniPOS = 0,
                SplitPayment = false,
                CodiceDestinatarioSDI = CodiceSDI ?? string.Empty,
                PecSDI = PEC ?? string.Empty,
                Latitudine = string.Empty,
                Longitudine = string.Empty,
                FormatoTrasmissioneSDI = string.Empty,
                ModificaScontoImportoAbilitata = "S",
                NomeFileLogoTesta = string.Empty,
                NomeFileLogoPiede = string.Empty
            };
        }

    }
}
