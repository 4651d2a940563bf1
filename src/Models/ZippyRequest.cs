namespace Models
{
    /// <summary>
    /// Body of the handheld (ZIPPY) export and import calls: RequestType is the data set (for
    /// example "ANAGRAFE" or "MAGART"), Parameter the agent's code, and CalcolaEsistenze "S" or
    /// "N" asks the export to recalculate stock first.
    /// </summary>
    public class ZippyRequest
    {
        public string RequestType { get; set; } = string.Empty;
        public string Parameter { get; set; } = string.Empty;
        public string CalcolaEsistenze { get; set; } = "N";
    }
}
