/*
 * Maps a two-column lookup table in which Codice is the required key and Descrizione a required
 * label, each capped at 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Customer category, referenced by Cliente.CategoriaCliente through Codice.
    /// </summary>
    [Table("Categorie Clienti")]
    public class CategoriaClienti
    {
        [Required]
        [Key]
        [MaxLength(50)]
        public string Codice { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string Descrizione { get; set; } = string.Empty;
    }
}
