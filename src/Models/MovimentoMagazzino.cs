using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Stock movement of one article in one warehouse (the agent's code is the warehouse id),
    /// keyed by a generated ID. The causale's description and type ("E" in, "U" out) are copied
    /// onto the movement; UM is the unit of Qta, and the article's two units with their conversion
    /// are kept alongside.
    /// </summary>
    [Table("Movimenti Magazzino")]
    public class MovimentoMagazzino
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Required]
        public string IDMagazzino { get; set; } = string.Empty;

        public DateTime Data { get; set; }

        [Required]
        public string CodiceCausale { get; set; } = string.Empty;
        public string DescrizioneCausale { get; set; } = string.Empty;
        public string TipoCausale { get; set; } = string.Empty;

        [Required]
        [ForeignKey("Articolo")]
        public string IDArticolo { get; set; } = string.Empty;
        public virtual Articolo Articolo { get; set; } = new();

        /// <summary>
        /// Not stored: the page fills it from Articolo for the description search box.
        /// </summary>
        [NotMapped]
        public string DescrizioneArticolo { get; set; } = string.Empty;

        public string UM { get; set; } = string.Empty;
        public string? IDUm1 { get; set; }
        public string? IDUm2 { get; set; }
        public string OpUM1UM2 { get; set; } = "M";
        public double CoeffUM1UM2 { get; set; } = 1;

        public decimal Qta { get; set; }
    }
}
