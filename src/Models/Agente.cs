/*
 * Defines the agent record stored in the Agenti table, using data-annotation attributes for key,
 * column names and length limits. Besides the stored fields, it carries nine unstored Testo and
 * nine unstored Valore slots that are exchanged with DatoGenerico. ToAgente fills those slots from
 * a DatoGenerico. ToDatoGenerico builds a DatoGenerico from Codice, RagioneSociale and the same
 * slots, tagged with the table name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    [Table("Agenti")]
    public class Agente
    {
        /// <summary>
        /// Codice is the primary key and starts as an empty string, so it is never null before it
        /// is assigned.
        /// </summary>
        [Required]
        [Key]
        public string Codice { get; set; } = string.Empty;
        /// <summary>
        /// The column name contains a space, so the mapping needs the explicit Column attribute;
        /// PartitaIVA and CodiceFiscale follow the same pattern.
        /// </summary>
        [Required]
        [Column("Ragione Sociale")]
        [MaxLength(50)]
        public string RagioneSociale { get; set; } = string.Empty;
        [MaxLength(50)]
        public string Indirizzo { get; set; }
        [MaxLength(6)]
        public string CAP { get; set; }
        [MaxLength(50)]
        public string Localita { get; set; }
        [MaxLength(4)]
        public string Provincia { get; set; }
        [MaxLength(11)]
        [Column("Partita IVA")]
        public string PartitaIVA { get; set; }
        [Column("Codice Fiscale")]
        [MaxLength(16)]
        public string CodiceFiscale { get; set; } = string.Empty;
        [MaxLength(30)]
        public string Telefono { get; set; }
        [MaxLength(50)]
        public string EMail { get; set; } = string.Empty;
        /// <summary>
        /// NotMapped members live only in memory and are neither read from nor written to the
        /// Agenti table.
        /// </summary>
        [NotMapped]
        public string Note { get; set; } = string.Empty;
        [NotMapped]
        public bool ExistYesterdayDDTs { get; set; }
        /// <summary>
        /// Valore1 to Valore9 and Testo1 to Testo9 are the slots copied to and from DatoGenerico.
        /// </summary>
        [NotMapped] 
        public double? Valore1 { get; set; }
        [NotMapped] 
        public double? Valore2 { get; set; }
        [NotMapped] 
        public double? Valore3 { get; set; }
        [NotMapped] 
        public double? Valore4 { get; set; }
        [NotMapped] 
        public double? Valore5 { get; set; }
        [NotMapped] 
        public double? Valore6 { get; set; }
        [NotMapped] 
        public double? Valore7 { get; set; }
        [NotMapped] 
        public double? Valore8 { get; set; }
        [NotMapped] 
        public double? Valore9 { get; set; }
        [NotMapped] 
        public string? Testo1 { get; set; }
        [NotMapped] 
        public string? Testo2 { get; set; }
        [NotMapped] 
        public string? Testo3 { get; set; }
        [NotMapped] 
        public string? Testo4 { get; set; }
        [NotMapped] 
        public string? Testo5 { get; set; }
        [NotMapped] 
        public string? Testo6 { get; set; }
        [NotMapped] 
        public string? Testo7 { get; set; }
        [NotMapped] 
        public string? Testo8 { get; set; }
        [NotMapped] 
        public string? Testo9 { get; set; }

        /// <summary>
        /// Replaces nulls while copying, so after the call none of the eighteen slots is null: for
        /// example, a null dato.Valore3 becomes 0 and a null dato.Testo3 becomes an empty string.
        /// Codice, RagioneSociale and the address fields are left unchanged.
        /// </summary>
        public void ToAgente(DatoGenerico dato)
        {
            Testo1 = dato.Testo1 ?? string.Empty;
            Testo2 = dato.Testo2 ?? string.Empty;
            Testo3 = dato.Testo3 ?? string.Empty;
            Testo4 = dato.Testo4 ?? string.Empty;
            Testo5 = dato.Testo5 ?? string.Empty;
            Testo6 = dato.Testo6 ?? string.Empty;
            Testo7 = dato.Testo7 ?? string.Empty;
            Testo8 = dato.Testo8 ?? string.Empty;
            Testo9 = dato.Testo9 ?? string.Empty;
            Valore1 = dato.Valore1 ?? 0;
            Valore2 = dato.Valore2 ?? 0;
            Valore3 = dato.Valore3 ?? 0;
            Valore4 = dato.Valore4 ?? 0;
            Valore5 = dato.Valore5 ?? 0;
            Valore6 = dato.Valore6 ?? 0;
            Valore7 = dato.Valore7 ?? 0;
            Valore8 = dato.Valore8 ?? 0;
            Valore9 = dato.Valore9 ?? 0;
        }

        /// <summary>
        /// Copies the slots without defaulting, so a slot that is still null stays null in the
        /// result unless ToAgente has run first. Codice becomes Codice, RagioneSociale becomes
        /// Descrizione, and the address and tax fields are not carried over.
        /// </summary>
        public DatoGenerico ToDatoGenerico()
        {
            return new DatoGenerico()
            {
                Tabella = "Agenti",
                Codice = Codice,
                Descrizione = RagioneSociale,
                Testo1 = Testo1,
                Testo2 = Testo2,
                Testo3 = Testo3,
                Testo4 = Testo4,
                Testo5 = Testo5,
                Testo6 = Testo6,
                Testo7 = Testo7,
                Testo8 = Testo8,
                Testo9 = Testo9,
                Valore1 = Valore1,
                Valore2 = Valore2,
                Valore3 = Valore3,
                Valore4 = Valore4,
                Valore5 = Valore5,
                Valore6 = Valore6,
                Valore7 = Valore7,
                Valore8 = Valore8,
                Valore9 = Valore9
            };
        }
    }
}
