using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Warehouse movement reason. Tipo is "E" for a receipt (Entrata) or "U" for an issue
    /// (Uscita).
    /// </summary>
    [Table("Causali Magazzino")]
    public class CausaleMagazzino
    {
        [Required]
        [Key]
        [MaxLength(20)]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string Descrizione { get; set; } = string.Empty;
        public string Tipo { get; set; } = string.Empty;
    }
}
