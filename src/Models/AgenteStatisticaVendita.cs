/*
 * Maps a statistics table with one row per year, because Anno is the sole key. Each row holds two
 * parallel series of twelve monthly decimals, one suffixed V and one suffixed C, and each series
 * ends with its own total.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    [Table("VELVIMEX_Statistiche_Agenti")]
    public class AgenteStatisticaVendita
    {
        /// <summary>
        /// An int key means each year can appear only once in this mapping.
        /// </summary>
        [Required]
        [Key]
        public int Anno { get; set; }
        /// <summary>
        /// The V series runs from GenV to DicV and is followed by TotaleV.
        /// </summary>
        public decimal GenV { get; set; }
        public decimal FebV { get; set; }
        public decimal MarV { get; set; }
        public decimal AprV { get; set; }
        public decimal MagV { get; set; }
        public decimal GiuV { get; set; }
        public decimal LugV { get; set; }
        public decimal AgoV { get; set; }
        public decimal SetV { get; set; }
        public decimal OttV { get; set; }
        public decimal NovV { get; set; }
        public decimal DicV { get; set; }
        public decimal TotaleV { get; set; }
        /// <summary>
        /// The C series repeats the same month layout, from GenC to DicC, and ends with TotaleC.
        /// </summary>
        public decimal GenC { get; set; }
        public decimal FebC { get; set; }
        public decimal MarC { get; set; }
        public decimal AprC { get; set; }
        public decimal MagC { get; set; }
        public decimal GiuC { get; set; }
        public decimal LugC { get; set; }
        public decimal AgoC { get; set; }
        public decimal SetC { get; set; }
        public decimal OttC { get; set; }
        public decimal NovC { get; set; }
        public decimal DicC { get; set; }
        public decimal TotaleC { get; set; }
    }
}
