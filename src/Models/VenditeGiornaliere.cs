/*
 * Defines a plain pair of an agent string and a double quantity.
 */
namespace Models
{
    public class VenditeGiornaliere
    {
        public string Agente { get; set; } = string.Empty;
        public double Quantita { get; set; }
    }
}
