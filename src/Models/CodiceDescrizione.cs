namespace Models
{
    /// <summary>
    /// Code and description pair used to fill drop-down lists and small selection grids.
    /// </summary>
    public class CodiceDescrizione
    {
        public string Codice { get; set; } = string.Empty;
        public string Descrizione { get; set; } = string.Empty;
    }
}
