using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Monthly balance of an agent, keyed by agent code, year and month (1 to 12).
    /// </summary>
    [Table("Saldi Agenti")]
    public class SaldoAgente
    {
        [Required]
        [Key]
        [Column("Codice Agente", Order = 1)]
        public string CodiceAgente { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column(Order = 2)]
        public int Anno { get; set; }

        [Required]
        [Key]
        [Column(Order = 3)]
        public short Mese { get; set; }

        public decimal? Saldo { get; set; }
    }
}
