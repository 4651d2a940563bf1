/*
 * Maps one row per agent Codice from the table named in the Table attribute, with decimal sold
 * totals, cost, margin and percentages. RagioneSociale has no Column attribute, so it maps to a
 * column of the same name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    [Table("VELVIMEX_Agenti_Prospetto_Venduto")]
    public class AgenteProspettoVenduto
    {
        [Required]
        [Key] 
        public string Codice { get; set; } = string.Empty;
        public string RagioneSociale { get; set; } = string.Empty; 
        public decimal TotVenduto { get; set; }
        public decimal PercVenduto { get; set; }
        public decimal TotCosto { get; set; }
        public decimal Margine { get; set; }
        public decimal PercMargine { get; set; }
        public decimal MargineVELVIMEX { get; set; }
    }
}
