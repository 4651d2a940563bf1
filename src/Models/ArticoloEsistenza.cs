/*
 * Maps a stock row keyed by warehouse and article, and derives display values from the linked
 * Articolo in Art. Descrizione, PrezzoBase, Sconti and Valore all read Art. Because Art falls back
 * to an empty Articolo, these values can be read before any article is attached. Valore applies
 * the three base discounts to price times EsistenzaUM1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("Articoli Esistenza")]
    public class ArticoloEsistenza
    {
        /// <summary>
        /// The composite key is IDMagazzino then IDArticolo, in Column Order. IDArticolo also
        /// serves as the foreign key behind Art.
        /// </summary>
        [Required]
        [Key]
        [Column(Order = 1)]
        public string IDMagazzino { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column(Order = 2)]
        [ForeignKey("Art")]
        public string IDArticolo { get; set; } = string.Empty;
        public string? IDUm1 { get; set; }
        public string? IDUm2 { get; set; }
        public decimal EsistenzaUM1 { get; set; }
        public decimal EsistenzaUM2 { get; set; }

        [NotMapped]
        public string Descrizione
        {
            get
            {
                return Art.Descrizione ?? string.Empty;
            }
        }

        [NotMapped]
        public decimal PrezzoBase
        {
            get
            {
                return Art.PrezzoBase;
            }
        }

        [NotMapped]
        public string Sconti
        {
            get
            {
                // Only discounts above zero are joined, with " + " between them. For example,
                // discounts 10, 0 and 5 give "10 + 5", and all zero gives an empty string.
                string sconti = "";
                if (Art.ScontoBase1 > 0)
                {
                    sconti += Art.ScontoBase1.ToString();
                }
                if (Art.ScontoBase2 > 0)
                {
                    if (sconti != "")
                    {
                        sconti += " + ";
                    }
                    sconti += Art.ScontoBase2.ToString();
                }
                if (Art.ScontoBase3 > 0)
                {
                    if (sconti != "")
                    {
                        sconti += " + ";
                    }
                    sconti += Art.ScontoBase3.ToString();
                }
                return sconti;
            }
        }

        [NotMapped]
        public decimal Valore
        {
            get
            {
                // The discounts compound rather than add. For example, price 100, quantity 2 and
                // discounts 10 and 5 give 200, then 180, then 171. Only the final value is rounded
                // to two decimals, using to-even midpoint rounding.
                decimal valore = Art.PrezzoBase * this.EsistenzaUM1;
                if (Art.ScontoBase1 > 0)
                {
                    valore = valore - ((valore * Art.ScontoBase1) / 100);
                }
                if (Art.ScontoBase2 > 0)
                {
                    valore = valore - ((valore * Art.ScontoBase2) / 100);
                }
                if (Art.ScontoBase3 > 0)
                {
                    valore = valore - ((valore * Art.ScontoBase3) / 100);
                }
                valore = Math.Round(valore, 2);
                return valore;
            }
        }

        /// <summary>
        /// While this is null, each read of Art builds a separate empty Articolo that is never
        /// stored, so anything set through Art is not kept until an article is assigned.
        /// </summary>
        private Articolo? _art;

        /// <summary>
        /// Reads as an empty Articolo while none is set, so the computed properties can be read on a fresh instance.
        /// </summary>
        public virtual Articolo Art { get => _art ?? new Articolo(); set => _art = value; }
    }
}
