/*
 * Entity classes for ListaSpesa. The header is keyed by CodiceAgente alone, so each agent has at
 * most one list; it has a Definitivo "S"/"N" flag exposed as a bool and holds its line rows in
 * Righe. Lines hold an article, description, optional Variante, unit, Quantita and Confezioni.
 * ListaSpesaReport flattens agent address, a second address block and line fields into one row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using System.Reflection.Metadata;

namespace Models;

[Table("VELVIMEX_Testate Liste Spesa")]
public class ListaSpesa
{
    [Key]
    [Column("Codice Agente")]
    [Required()]
    [ForeignKey("Agente")]
    public string CodiceAgente { get; set; } = string.Empty;
    public virtual Agente Agente { get; set; } = null!;

    /// <summary>
    /// True only when Definitivo is exactly "S". Setting it writes "S" or "N", so using it keeps
    /// other values out of Definitivo.
    /// </summary>
    [NotMapped]
    public bool fDefinitivo
    {
        get
        {
            if (Definitivo == "S")
                return true;
            else
                return false;
        }
        set
        {
            if (value == true)
                Definitivo = "S";
            else
                Definitivo = "N";
        }

    }

    public string Definitivo { get; set; } = "N";

    public virtual ICollection<DettaglioListaSpesa> Righe { get; set; } = new List<DettaglioListaSpesa>();
}

[Table("VELVIMEX_Dettaglio Liste Spesa")]
public class DettaglioListaSpesa
{
    /// <summary>
    /// CodiceAgente ties each line to its agent's single list, and NumeroRiga orders lines within
    /// it.
    /// </summary>
    [Key]
    [Column("Codice Agente", Order = 1)]
    public string CodiceAgente { get; set; } = string.Empty;

    [Column("Numero Riga", Order = 2)]
    public int NumeroRiga { get; set; }

    [Column("Tipo Riga")]
    public string TipoRiga { get; set; } = "I";

    public string IDArticolo { get; set; } = string.Empty;
    /// <summary>
    /// Unlike the other strings here, Descrizione has no default, so a new line holds null until it
    /// is set, even though it is marked Required.
    /// </summary>
    [Required()]
    public string Descrizione { get; set; }
    public string? Variante { get; set; }
    public string IDUm { get; set; } = string.Empty;

    [Required()]
    public double Quantita { get; set; }
    [Required()]
    public double Confezioni { get; set; }

}

public class ListaSpesaReport
{
    public string CodiceAgente { get; set; } = string.Empty;
    public string RagioneSocialeAgente { get; set; } = string.Empty;
    public string IndirizzoAgente { get; set; } = string.Empty;
    public string CAPAgente { get; set; } = string.Empty;
    public string LocalitaAgente { get; set; } = string.Empty;
    public string ProvinciaAgente { get; set; } = string.Empty;

    public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
    public string IndirizzoVELVIMEX { get; set; } = string.Empty;
    public string CAPCLATT { get; set; } = string.Empty;
    public string LocalitaVELVIMEX { get; set; } = string.Empty;
    public string ProvinciaVELVIMEX { get; set; } = string.Empty;

    public string? Descrizione { get; set; }
    public string? Variante { get; set; }

    public double Quantita { get; set; }
    public double Confezioni { get; set; }

    public string IDArticolo { get; set; } = string.Empty;

    public string IDUm { get; set; } = string.Empty;
}
