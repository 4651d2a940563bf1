/*
 * Defines a plain row with no mapping attributes. It pairs a description and a decimal Valore with
 * an integer OrderBy, the agent's name and address, a second name-and-address group, and a period
 * from dtStart to dtEnd.
 */
namespace Models
{
    public class ECAgenteSintetico
    {
        public string Descrizione { get; set; } = string.Empty;
        public string CodiceAgente { get; set; } = string.Empty;
        public string RagioneSocialeAgente { get; set; } = string.Empty;
        public string IndirizzoAgente { get; set; } = string.Empty;
        public string CAPAgente { get; set; } = string.Empty;
        public string LocalitaAgente { get; set; } = string.Empty;
        public string ProvinciaAgente { get; set; } = string.Empty;
        public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
        public string IndirizzoVELVIMEX { get; set; } = string.Empty;
        /// <summary>
        /// CAPCLATT sits in the second address group, between IndirizzoVELVIMEX and
        /// LocalitaVELVIMEX.
        /// </summary>
        public string CAPCLATT { get; set; } = string.Empty;
        public string LocalitaVELVIMEX { get; set; } = string.Empty;
        public string ProvinciaVELVIMEX { get; set; } = string.Empty;
        public int OrderBy { get; set; }
        public decimal Valore { get; set; }
        /// <summary>
        /// dtStart and dtEnd repeat on each row, so every row carries its own copy of the period.
        /// </summary>
        public DateTime dtStart { get; set; }
        public DateTime dtEnd { get; set; }
    }
}
