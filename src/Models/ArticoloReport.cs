/*
 * A flat report row for an article: its ID, description, unit, price, three discount values held
 * as doubles, and VAT type ID.
 */
namespace Models;

public class ArticoloReport
{
    public string ID { get; set; } = string.Empty;
    public string Descrizione { get; set; } = string.Empty;
    public string IDUm1 { get; set; } = string.Empty;
    public decimal Prezzo { get; set; }
    public double ScL1 { get; set; }
    public double ScL2 { get; set; }
    public double ScL3 { get; set; }
    public string IDTipoIVA { get; set; }
}
