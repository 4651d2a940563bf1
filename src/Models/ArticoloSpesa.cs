/*
 * Maps an expense-article row whose key is article ID plus variant, so one article can have
 * several rows, each with its own description and unit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("VELVIMEX_Articoli Spesa")]
    public class ArticoloSpesa
    {
        [Required]
        [Key]
        [Column(Order = 1)]
        public string IDArticolo { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column(Order = 2)]
        public string Variante { get; set; } = string.Empty;
        public string? Descrizione { get; set; }
        public string? UM { get; set; }

        /// <summary>
        /// This is not a column, so it stays empty unless set by the caller.
        /// </summary>
        [NotMapped]
        public string DescrizioneArticolo { get; set; } = string.Empty;
    }
}
