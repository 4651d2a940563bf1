using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Advance payment (acconto) received from an agent, keyed by a generated IDAnticipo.
    /// </summary>
    [Table("Anticipi")]
    public class Anticipo
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int IDAnticipo { get; set; }
        [Required]
        public string CodiceAgente { get; set; } = string.Empty;
        public DateTime DataAnticipo { get; set; }
        public decimal? Importo { get; set; }
        public string Note { get; set; } = string.Empty;
    }
}
