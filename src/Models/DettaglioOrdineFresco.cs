using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Row of a fresh order, keyed by order id and row number. New rows are numbered in steps of
    /// 1000 so a row can be inserted between two others.
    /// </summary>
    [Table("VELVIMEX_Dettaglio Ordini Fresco")]
    public class DettaglioOrdineFresco
    {
        [Required]
        [Key]
        [Column(Order = 1)]
        public string IDOrdine { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column("Numero Riga", Order = 2)]
        public int NumeroRiga { get; set; }

        [Required]
        [Column("Codice Prodotto Fresco")]
        [ForeignKey("Articolo")]
        public string CodiceProdottoFresco { get; set; } = string.Empty;
        public virtual ArticoloFresco Articolo { get; set; } = new();

        public double Quantita { get; set; }
    }
}
