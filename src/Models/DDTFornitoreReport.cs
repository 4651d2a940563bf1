/*
 * A flat row for printing a supplier delivery note. Each instance holds supplier and company
 * address data next to one line's article, unit, quantity, price and VAT rate. It has no table
 * mapping, so its values are filled by whoever builds the report.
 */
using System.Text.Json.Serialization;

namespace Models
{
    public class DDTFornitoreReport
    {
        public string Numero { get; set; } = string.Empty;
        public DateTime Data { get; set; }
        public string CodiceFornitore { get; set; } = string.Empty;
        public string RagioneSocialeFornitore { get; set; } = string.Empty;
        public string IndirizzoFornitore { get; set; } = string.Empty;
        public string CAPFornitore { get; set; } = string.Empty;
        public string LocalitaFornitore { get; set; } = string.Empty;
        public string ProvinciaFornitore { get; set; } = string.Empty;
        public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
        public string IndirizzoVELVIMEX { get; set; } = string.Empty;
        public string CAPCLATT { get; set; } = string.Empty;
        public string LocalitaVELVIMEX { get; set; } = string.Empty;
        public string ProvinciaVELVIMEX { get; set; } = string.Empty;
        public string IDArticolo { get; set; } = string.Empty;
        public string IDUm { get; set; } = string.Empty;
        public string? Descrizione { get; set; }
        public double Quantita { get; set; }
        public double Prezzo { get; set; }
        /// <summary>
        /// The product is not rounded, unlike DettaglioDDTFornitore.ValoreRiga and ImportoRiga, so
        /// it can carry double precision error. It also ignores the line type.
        /// </summary>
        public double Importo
        {
            get
            {
                return this.Quantita * this.Prezzo;
            }
        }
        public double AliquotaIVA { get; set; }
        /// <summary>
        /// Righe, TotaleMerce and TotaleIVA are plain settable values and are not computed from
        /// this row.
        /// </summary>
        public int Righe { get; set; }
        public double TotaleMerce { get; set; }
        public double TotaleIVA { get; set; }
    }
}
