/*
 * Maps a supplier row with length-limited columns and exchanges one extra text value with a
 * DatoGenerico record. Testo1 is not a column. ToFornitore copies it in from a DatoGenerico, and
 * ToDatoGenerico writes it back under table name "Fornitori", together with Codice and
 * RagioneSociale.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    [Table("Fornitori")]
    public partial class Fornitore
    {
        [Required]
        [Key]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [Column("Ragione Sociale")]
        [MaxLength(50)]
        public string RagioneSociale { get; set; } = string.Empty;
        [MaxLength(50)]
        public string? Indirizzo { get; set; }
        [MaxLength(6)]
        public string? CAP { get; set; }
        [MaxLength(50)]
        public string? Localita { get; set; }
        [MaxLength(4)]
        public string? Provincia { get; set; }
        [Column("Codice Fiscale")]
        [MaxLength(16)]
        public string? CodiceFiscale { get; set; }
        [Column("Partita IVA")]
        [MaxLength(16)]
        public string? PartitaIVA { get; set; }
        [MaxLength(30)]
        public string? Telefono { get; set; }
        [MaxLength(128)]
        public string? EMail { get; set; }
        /// <summary>
        /// Pagamento is non-nullable and starts empty, unlike the optional contact columns above
        /// it.
        /// </summary>
        [MaxLength(50)]
        public string Pagamento { get; set; } = string.Empty;
    }

    public partial class Fornitore
    {
        [NotMapped()]
        public string? Testo1 { get; set; }

        /// <summary>
        /// Reads only Testo1; the record's code and description are not compared with this
        /// supplier.
        /// </summary>
        public void ToFornitore(DatoGenerico dato)
        {
            this.Testo1 = dato.Testo1;
        }

        public DatoGenerico ToDatoGenerico()
        {
            var dato = new DatoGenerico
            {
                Tabella = "Fornitori",
                Codice = Codice,
                Descrizione = RagioneSociale,
                Testo1 = this.Testo1
            };

            return dato;
        }

    }


}
