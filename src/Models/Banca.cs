using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Bank record, referenced by Cliente.Banca through Codice. ABI and CAB are kept as text so
    /// leading zeros survive.
    /// </summary>
    [Table("Banche")]
    public class Banca
    {
        [Required]
        [Key]
        [MaxLength(20)]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string Descrizione { get; set; } = string.Empty;
        [MaxLength(50)]
        public string? Indirizzo { get; set; }
        [MaxLength(6)]
        public string? CAP { get; set; }
        [MaxLength(50)]
        public string? Localita { get; set; }
        [MaxLength(4)]
        public string? Provincia { get; set; }
        [Required]
        [MaxLength(20)]
        public string ABI { get; set; } = string.Empty;
        [Required]
        [MaxLength(20)]
        public string CAB { get; set; } = string.Empty;
    }
}
