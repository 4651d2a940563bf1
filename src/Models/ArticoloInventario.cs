/*
 * Maps an inventory balance row keyed by warehouse, article and date. Data defaults to today's
 * date at construction. The two description fields are not columns and stay empty unless the
 * caller fills them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("Articoli Inventari")]
    public class ArticoloInventario
    {
        [Key]
        [Column(Order = 1)]
        public string IDMagazzino { get; set; } = string.Empty;
        [Key]
        [Column(Order = 2)]
        public string IDArticolo { get; set; } = string.Empty;
        /// <summary>
        /// DateTime.Today has a zero time part, so a default Data keys the row by calendar day.
        /// </summary>
        [Key]
        [Column(Order = 3)]
        public DateTime Data { get; set; } = DateTime.Today;
        public string? IDUm { get; set; }
        public decimal Saldo { get; set; }
        [NotMapped]
        public string DescrizioneArticolo { get; set; } = string.Empty;
        [NotMapped]
        public string AggiuntivaArticolo { get; set; } = string.Empty;
    }
}
