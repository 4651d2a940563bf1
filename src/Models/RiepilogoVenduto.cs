/*
 * Defines a plain row pairing an article description and an agent name with a double quantity over
 * a dtStart to dtEnd period.
 */
namespace Models
{
    public class RiepilogoVenduto
    {
        public string DescrizioneArticolo { get; set; } = string.Empty;
        public string RagioneSocialeAgente { get; set; } = string.Empty;
        public double Qta { get; set; }
        public DateTime dtStart { get; set; }
        public DateTime dtEnd { get; set; }
    }
}
