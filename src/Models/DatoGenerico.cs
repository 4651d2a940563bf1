using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Generic record keyed by table name plus code. It carries the extra fields of other models
    /// (for example Agenti, Fornitori, ArticoliFresco) and small tables such as GruppiAgenti and
    /// FasceOrarie in its nine text and nine value slots.
    /// </summary>
    [Table("DatiGenerici")]
    public class DatoGenerico
    {
        [Required]
        [Key]
        [Column(Order = 1)]
        public string Tabella { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column(Order = 2)]
        public string Codice { get; set; } = string.Empty;

        public string Descrizione { get; set; } = string.Empty;

        public string? Testo1 { get; set; }
        public string? Testo2 { get; set; }
        public string? Testo3 { get; set; }
        public string? Testo4 { get; set; }
        public string? Testo5 { get; set; }
        public string? Testo6 { get; set; }
        public string? Testo7 { get; set; }
        public string? Testo8 { get; set; }
        public string? Testo9 { get; set; }

        public double? Valore1 { get; set; }
        public double? Valore2 { get; set; }
        public double? Valore3 { get; set; }
        public double? Valore4 { get; set; }
        public double? Valore5 { get; set; }
        public double? Valore6 { get; set; }
        public double? Valore7 { get; set; }
        public double? Valore8 { get; set; }
        public double? Valore9 { get; set; }
    }
}
