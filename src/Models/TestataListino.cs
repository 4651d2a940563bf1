using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Price list header; its rows are the Listino records with the same IDListino. IDAgente is
    /// the code of the user who owns the list.
    /// </summary>
    [Table("Testate Listini")]
    public class TestataListino
    {
        [Required]
        [Key]
        [MaxLength(35)]
        public string IDListino { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string? Descrizione { get; set; }
        public string IDAgente { get; set; } = string.Empty;
        /// <summary>
        /// The pages always save "V" here.
        /// </summary>
        public string Tipo { get; set; } = "V";
        public decimal Percentuale { get; set; } = 1;
    }
}
