/*
 * Maps one supplier delivery-note line, keyed by year, note number and line number, and derives
 * its value, taxable amount and VAT. Only lines with TipoRiga "I", the default, count toward
 * ImportoRiga and IVARiga. Other types yield zero for those two, while ValoreRiga still reports
 * quantity times price.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("Dettaglio DDTFornitore")]
    public class DettaglioDDTFornitore
    {
        [Required]
        [Key]
        [Column(Order = 1)]
        public int Anno { get; set; }

        [Required]
        [Key]
        [Column("Numero DDTFornitore", Order = 2)]
        public string Numero { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column("Numero Riga", Order = 3)]
        public int NumeroRiga { get; set; }
        [Column("Tipo Riga")]
        public string TipoRiga { get; set; } = "I";
        public string Descrizione { get; set; } = string.Empty;
        public string Aggiuntiva { get; set; } = string.Empty;
        public double Quantita { get; set; }
        public double Prezzo { get; set; }
        public double Costo { get; set; }
        [Column("Aliquota IVA")]
        public double IVA { get; set; } = 4;
        public string IDArticolo { get; set; } = string.Empty;
        public string IDUm { get; set; } = string.Empty;
        public string IDMagazzino { get; set; } = string.Empty;

        [NotMapped]
        public double ValoreRiga
        {
            get
            {
                // Math.Round on a double uses to-even midpoint rounding. Because inputs such as
                // 1.005 are not exact in binary, an apparent midpoint may round either way.
                return Math.Round(this.Quantita * this.Prezzo, 2);
            }
        }

        [NotMapped]
        public double ImportoRiga
        {
            get
            {
                if (this.TipoRiga == "I")
                {
                    return Math.Round(this.Quantita * this.Prezzo, 2);
                }
                else
                {
                    return 0;
                }
            }
        }

        [NotMapped]
        public double IVARiga
        {
            get
            {
                if (this.TipoRiga == "I")
                {
                    // VAT is computed on the already rounded ImportoRiga. For example, quantity 3,
                    // price 1.25 and rate 4 give 3.75, then 3.75 × 4 / 100 = 0.15.
                    return Math.Round(this.ImportoRiga * this.IVA / 100, 2);
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
