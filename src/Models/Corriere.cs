/*
 * Maps a carrier row keyed by Codice, with the company name required. MaxLength limits apply to
 * name, address, postcode, town and province. Tax code, VAT number, phone, fax and email carry no
 * length limit here.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    [Table("Corrieri")]
    public class Corriere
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
        public string? CodiceFiscale { get; set; }
        [Column("Partita IVA")]
        public string? PartitaIVA { get; set; }
        public string? Telefono { get; set; }
        public string? Fax { get; set; }
        public string? EMail { get; set; }
        public string Pagamento { get; set; } = string.Empty;
    }
}
