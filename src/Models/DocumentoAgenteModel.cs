/*
 * Entity classes for agent documents: a header keyed by Anno and Numero that belongs to an agent,
 * carries a paid flag and owns line rows. The header recomputes its merchandise, VAT and total
 * values from those rows on every read. Each derived value walks Righe, skips any row whose
 * TipoRiga is not "I", and applies the row's three discounts in cascade before summing. The paid
 * state is stored as an "S"/"N" string and exposed as a bool through fPagato. Report and totals
 * classes follow, along with the parameter and response pair for CreateDocumentiVuoti.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models;

[Table("VELVIMEX_Testate Documenti")]
public class DocumentoAgente
{
    [Key]
    [Column(Order = 1)]
    public int Anno { get; set; }

    [Key]
    [Column("Numero Documento", Order =2)]
    public string Numero { get; set; } = string.Empty;

    [Column("Data Documento")]
    public DateTime Data { get; set; }

    /// <summary>
    /// CodiceAgente is required and is the foreign key behind Agente, which starts as null! until
    /// an agent is assigned.
    /// </summary>
    [Column("Codice Agente")]
    [Required()]
    [ForeignKey("Agente")]
    public string CodiceAgente { get; set; } = string.Empty;
    public virtual Agente Agente { get; set; } = null!;

    public virtual ICollection<DettaglioDocumentoAgente> Righe { get; set; } = new List<DettaglioDocumentoAgente>();

    /// <summary>
    /// Stored as "N" or "S". Setting it through fPagato means only those two values are written.
    /// </summary>
    public string Pagato { get; set; } = "N";

    /// <summary>
    /// Sum of discounted "I" lines, rounded once at the end. Quantita 3, Prezzo 10 and Sc1 10 give
    /// 27, and Sc2 and Sc3 at 0 leave it unchanged. Discounts are applied even when zero, which has
    /// no effect. An empty Righe gives 0.
    /// </summary>
    [NotMapped]
    public double Merce
    {
        get
        {
            double lvImponibile = 0;
            foreach (var lvDettaglio in Righe)
            {
                if (lvDettaglio.TipoRiga == "I")
                {
                    double lvImportoRiga = lvDettaglio.Quantita * lvDettaglio.Prezzo;
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc1 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc2 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc3 / 100);
                    lvImponibile = lvImponibile + lvImportoRiga;
                }
            }
            return Math.Round(lvImponibile,2);
        }
        set
        {

        }
    }
    /// <summary>
    /// VAT is computed per line on the discounted amount times AliquotaIVA, summed, then rounded:
    /// the 27 above at 22 gives 5.94.
    /// </summary>
    [NotMapped]
    public double IVA
    {
        get
        {
            double lvIVA = 0;
            foreach (var lvDettaglio in Righe)
            {
                if (lvDettaglio.TipoRiga == "I")
                {
                    double lvImportoRiga = lvDettaglio.Quantita * lvDettaglio.Prezzo;
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc1 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc2 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc3 / 100);
                    lvIVA = lvIVA + (lvImportoRiga * lvDettaglio.AliquotaIVA / 100);
                }
            }
            return Math.Round(lvIVA,2);
        }
        set
        {

        }
    }

    /// <summary>
    /// Merchandise and VAT are added as unrounded sums and only the total is rounded, so the result
    /// can differ by a cent from Merce plus IVA rounded separately. For the line above it returns
    /// 32.94.
    /// </summary>
    [NotMapped]
    public double Valore
    {
        get
        {
            double lvIVA = 0;
            double lvMerce = 0;
            foreach (var lvDettaglio in Righe)
            {
                if (lvDettaglio.TipoRiga == "I")
                {
                    double lvImportoRiga = lvDettaglio.Quantita * lvDettaglio.Prezzo;
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc1 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc2 / 100);
                    lvImportoRiga = lvImportoRiga - (lvImportoRiga * lvDettaglio.Sc3 / 100);
                    lvMerce = lvMerce + lvImportoRiga;
                    lvIVA = lvIVA + (lvImportoRiga * lvDettaglio.AliquotaIVA / 100);
                }
            }
            return Math.Round(lvMerce + lvIVA,2);
        }
        set
        {

        }
    }

    /// <summary>
    /// Reads true only for exactly "S"; "N" or "s" read false. Setting writes "S" or "N", so a read
    /// after a write always matches the value set.
    /// </summary>
    [NotMapped]
    public bool fPagato
    {
        get
        {
            if (Pagato == "S")
                return true;
            else
                return false;
        }
        set
        {
            if (value == true)
                Pagato = "S";
            else
                Pagato = "N";
        }

     }
}

[Table("VELVIMEX_Dettaglio Documenti")]
public class DettaglioDocumentoAgente
{
    /// <summary>
    /// Anno and Numero hold the header's values, and NumeroRiga orders lines within it; the column
    /// orders run 1 to 3.
    /// </summary>
    [Key]
    [Column(Order = 1)]
    public int Anno { get; set; }

    [Column("Numero Documento", Order = 2)]
    public string Numero { get; set; } = string.Empty;

    [Column("Numero Riga", Order =3)]
    public int NumeroRiga { get; set; }

    [Column("Tipo Riga")]
    public string TipoRiga { get; set; } = "I";

    public string IDArticolo { get; set; } = string.Empty;
    public string? Descrizione { get; set; }
    public string? Aggiuntiva { get; set; }
    public string IDUm { get; set; } = string.Empty;
    public string IDMagazzino { get; set; } = string.Empty;

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    [Column("Aliquota IVA")]
    public double AliquotaIVA { get; set; } = 0;
    public double Sc1 { get; set; }
    public double Sc2 { get; set; }
    public double Sc3 { get; set; }

    /// <summary>
    /// fAdAltroAgente and CodiceAltroAgente are not stored in the table and exist only on the
    /// object in memory.
    /// </summary>
    [NotMapped]
    public bool fAdAltroAgente { get; set; }
    [NotMapped]
    public string CodiceAltroAgente { get; set; } = string.Empty;
}

public class DocumentoAgenteReport
{
    public DateTime Data { get; set; }

    public string Numero { get; set; } = string.Empty;

    public string CodiceAgente { get; set;} = string.Empty;
    public string RagioneSocialeAgente { get; set; } = string.Empty;
    public string IndirizzoAgente { get; set; } = string.Empty;
    public string CAPAgente { get; set; } = string.Empty;
    public string LocalitaAgente {  get; set; } = string.Empty;
    public string ProvinciaAgente { get; set; } = string.Empty;

    public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
    public string IndirizzoVELVIMEX { get; set; } = string.Empty;
    public string CAPCLATT { get; set; } = string.Empty;
    public string LocalitaVELVIMEX { get; set; } = string.Empty;
    public string ProvinciaVELVIMEX { get; set; } = string.Empty;

    public string? Descrizione { get; set; }

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    /// <summary>
    /// Applies Sc1 to Sc3 only when each is above zero, cascading like the header's Merce but
    /// without rounding: 100 with Sc1 10 and Sc2 5 gives 85.5.
    /// </summary>
    public double Importo { 
        get
        {
            double lvImporto = Quantita * Prezzo;
            if (Sc1 > 0)
                lvImporto = lvImporto - (lvImporto * Sc1 / 100);
            if (Sc2 > 0)
                lvImporto = lvImporto - (lvImporto * Sc2 / 100);
            if (Sc3 > 0)
                lvImporto = lvImporto - (lvImporto * Sc3 / 100);   
            return lvImporto;
        } 
    }

    public double AliquotaIVA { get; set; }

    public string IDArticolo { get; set; } = string.Empty;

    public string IDUm { get; set; } = string.Empty;

    public double Sc1 { get; set; }
    public double Sc2 { get; set; }
    public double Sc3 { get; set; }
    public string Sconti { get; set; } = string.Empty;

    public int Righe { get; set; }

    public double TotaleMerce { get; set; }

    public double TotaleIVA { get; set; }
}

/// <summary>
/// Carries the same line fields as DettaglioDocumentoAgente without Anno, Numero or NumeroRiga, and
/// names the rate IVA instead of AliquotaIVA.
/// </summary>
public class TotaliDettaglioDocumentoAgente
{
    public string TipoRiga { get; set; } = "I";

    public string IDArticolo { get; set; } = string.Empty;
    public string Descrizione { get; set; } = string.Empty;
    public string Aggiuntiva { get; set; } = string.Empty;
    public string IDUm { get; set; } = string.Empty;
    public string IDMagazzino { get; set; } = string.Empty;

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    public double IVA { get; set; }
    public double Sc1 { get; set; }
    public double Sc2 { get; set; }
    public double Sc3 { get; set; }
}
/// <summary>
/// Both dates default to the date the object is created, so an unset range starts and ends on the
/// same day.
/// </summary>
public class CreateDocumentiVuotiParameter
{
    public DateTime dtStart { get; set; } = DateTime.Today;
    public DateTime dtEnd { get; set; } = DateTime.Today;
    public string CodiceAgente { get; set; } = string.Empty;
}

public class CreateDocumentiVuotiResponse
{
    /// <summary>
    /// Status defaults to true, so a response reports success unless code sets it to false.
    /// </summary>
    public bool Status { get; set; } = true;
    public string CodiceAgente { get; set; } = string.Empty;
}
