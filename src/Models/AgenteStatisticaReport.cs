/*
 * Holds one report row per year, with twelve monthly decimal amounts from Gen to Dic plus Tot. It
 * has no mapping attributes and is not bound to a table here.
 */
namespace Models
{
    public class AgenteStatisticaReport
    {
        /// <summary>
        /// Anno is a string here, while AgenteStatisticaVendita keys on an int year, so moving data
        /// between the two needs a conversion.
        /// </summary>
        public string Anno { get; set; } = string.Empty;
        public decimal Gen { get; set; }
        public decimal Feb { get; set; }
        public decimal Mar { get; set; }
        public decimal Apr { get; set; }
        public decimal Mag { get; set; }
        public decimal Giu { get; set; }
        public decimal Lug { get; set; }
        public decimal Ago { get; set; }
        public decimal Set { get; set; }
        public decimal Ott { get; set; }
        public decimal Nov { get; set; }
        public decimal Dic { get; set; }
        public decimal Tot { get; set; }
    }
}
