/*
 * Maps a fresh-product row and converts its supplier article code to and from a DatoGenerico
 * record. CodArtForn is not a column of this table. ToDatoGenerico writes it into Testo1 under
 * table name "ArticoliFresco", and ToArticoloFresco reads Testo1 back into it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Models
{
    [Table("VELVIMEX_Prodotti Fresco")]
    public partial class ArticoloFresco
    {
        [Required]
        [Key]
        [Column("Codice Prodotto")]
        public string Codice { get; set; } = string.Empty;

        [Required]
        [Column("Descrizione Prodotto")]
        public string Descrizione { get; set; } = string.Empty;

        [Column("Riferimento Prodotto")]
        public string RifProdotto { get; set; } = string.Empty;

        /// <summary>
        /// New products start with Operatore "M", Coefficente 1 and GenerazioneDocAgenti "S" rather
        /// than empty values.
        /// </summary>
        public string Operatore { get; set; } = "M";
        public double Multiplo { get; set; }
        public double Coefficente { get; set; } = 1;

        [Column("Generazione Doc Agenti")]
        public string GenerazioneDocAgenti { get; set; } = "S";

        [NotMapped]
        public string? CodArtForn { get; set; }
    }

    public partial class ArticoloFresco
    {
        /// <summary>
        /// Copies only Testo1; Codice and Descrizione in dato are not read or checked against this
        /// product.
        /// </summary>
        public void ToArticoloFresco(DatoGenerico dato)
        {
            this.CodArtForn = dato.Testo1;
        }

        public DatoGenerico ToDatoGenerico()
        {
            var dato= new DatoGenerico
            {
                Tabella = "ArticoliFresco",
                Codice = Codice,
                Descrizione = Descrizione,
                Testo1 = this.CodArtForn
            };

            return dato;
        }

    }
}
