/*
 * Maps a supplier delivery-note header keyed by year and number. The supplier is linked through
 * CodiceFornitore and the lines are held in Righe. NumeroRighe and the three totals are not
 * columns. They are never loaded from the database and stay zero until set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("Testate DDTFornitore")]
    public class DDTFornitore
    {
        /// <summary>
        /// Numero is a string and needs to be unique only within a year, because Anno and Numero
        /// together form the key. Each line in DettaglioDDTFornitore carries the same pair.
        /// </summary>
        [Key]
        [Required]
        [Column("Anno", Order = 1)]
        public int Anno { get; set; }

        [Key]
        [Required]
        [Column("Numero DDTFornitore", Order = 2)]
        public string Numero { get; set; } = string.Empty;
        [Column("Data DDTFornitore")]
        public DateTime Data { get; set; }
        /// <summary>
        /// CodiceFornitore is the foreign key that fills the Fornitore navigation when it is
        /// loaded.
        /// </summary>
        [Column("Codice Fornitore")]
        [ForeignKey("Fornitore")]
        public string CodiceFornitore { get; set; } = string.Empty;
        [Column("Rif Numero DDT Fornitore")]
        public string RifNumeroDDTFornitore { get; set; } = string.Empty;

        [NotMapped]
        public int NumeroRighe { get; set; }

        [NotMapped]
        public double TotaleMerce { get; set; }

        [NotMapped]
        public double TotaleIVA { get; set; }

        [NotMapped]
        public double TotaleDDT { get; set; }

        /// <summary>
        /// Righe starts non-null on a fresh header; Fornitore starts unset and is loaded by key.
        /// </summary>
        public virtual Fornitore Fornitore { get; set; } = null!;

        public virtual ICollection<DettaglioDDTFornitore> Righe { get; set; } = new List<DettaglioDDTFornitore>();
    }
}
