using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Payment terms. Tipo is "B" for bank (Bancario) or "R" for direct (Diretto); FineMese and
    /// IVAPrimaScadenza hold "S" or "N". GGScad1..6 are the day offsets of up to six instalments,
    /// null when the instalment is not used.
    /// </summary>
    [Table("Condizioni Pagamento")]
    public class CondizionePagamento
    {
        [Required]
        [Key]
        [MaxLength(20)]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string Descrizione { get; set; } = string.Empty;
        public string Tipo { get; set; } = string.Empty;
        [Column("Fine Mese")]
        public string FineMese { get; set; } = string.Empty;
        [Column("IVA Prima Scadenza")]
        public string IVAPrimaScadenza { get; set; } = string.Empty;
        public int? GGScad1 { get; set; }
        public int? GGScad2 { get; set; }
        public int? GGScad3 { get; set; }
        public int? GGScad4 { get; set; }
        public int? GGScad5 { get; set; }
        public int? GGScad6 { get; set; }
    }
}
