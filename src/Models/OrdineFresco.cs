using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Order of fresh products to one supplier, keyed by IDOrdine, a Guid in text form that the
    /// page creates for a new order. CodiceAgente "0" marks an order entered by a plain user.
    /// </summary>
    [Table("VELVIMEX_Ordini Fresco")]
    public class OrdineFresco
    {
        [Required]
        [Key]
        public string IDOrdine { get; set; } = string.Empty;

        [Column("Data Ordine")]
        public DateTime DataOrdine { get; set; }

        [Required]
        [Column("Codice Agente")]
        [ForeignKey("Agente")]
        public string CodiceAgente { get; set; } = string.Empty;
        public virtual Agente Agente { get; set; } = new();

        [Required]
        [Column("Codice Fornitore")]
        [ForeignKey("Fornitore")]
        public string CodiceFornitore { get; set; } = string.Empty;
        /// <summary>
        /// Unlike Agente this has no initialiser: it stays null until a supplier is loaded or
        /// chosen, which is what the order form's validator checks.
        /// </summary>
        public virtual Fornitore? Fornitore { get; set; }

        public virtual ICollection<DettaglioOrdineFresco> Righe { get; set; } = new List<DettaglioOrdineFresco>();
    }
}
