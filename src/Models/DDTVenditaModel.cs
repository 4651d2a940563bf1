/*
 * Entity classes for sales delivery notes, shaped like the returned-note pair: a header keyed by
 * Anno and Numero, linked to a customer and an agent and owning its line rows, and a line class
 * that computes its own amounts. ValoreRiga applies up to three cascading percentage discounts.
 * ImportoRiga and IVARiga ignore discounts and give a value only for TipoRiga "I" rows.
 * DDTVenditaReport flattens header, customer, delivery address, carrier and line data into one
 * row. Two small classes hold per-customer quantities and their report form.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models;

[Table("Testate DDT")]
public class DDTVendita
{
    [Key]
    [Required]
    [Column("Anno",Order = 1)]
    public int Anno { get; set; }

    [Key]
    [Required]
    [Column("Numero DDT", Order = 2)]
    public string Numero { get; set; } = string.Empty;

    [Column("Data DDT")]
    public DateTime Data { get; set; }

    [Column("Codice Cliente")]
    [ForeignKey("Cliente")]
    public string CodiceCliente { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty Cliente rather than null, so the navigation can be read before a customer
    /// is assigned.
    /// </summary>
    public virtual Cliente Cliente { get; set; } = new();

    /// <summary>
    /// CodiceIndirizzo has no navigation property, unlike CodiceCliente and CodiceAgente.
    /// </summary>
    [Column("Codice Indirizzo")]
    public string CodiceIndirizzo { get; set; } = string.Empty;

    [Column("Trasporto a Cura")]
    public string TrasportoACura { get; set; } = string.Empty;

    [Column("Aspetto dei Beni")]
    public string AspettoBeni { get; set; } = string.Empty;

    [Column("Numero Colli")]
    public int Colli { get; set; }

    public string Corriere { get; set; } = string.Empty;

    [Column("Agente")]
    [ForeignKey("Agente")]
    public string CodiceAgente { get; set; } = string.Empty;
    public virtual Agente Agente { get; set; }

    public virtual ICollection<DettaglioDDTVendita> Righe { get; set; } = new List<DettaglioDDTVendita>();

    [NotMapped]
    public int NumeroRighe { get; set; }

    [NotMapped]
    public double TotaleMerce { get; set; }

    [NotMapped]
    public double TotaleIVA { get; set; }

    [NotMapped]
    public double TotaleDDT { get; set; }
}

[Table("Dettaglio DDT")]
public class DettaglioDDTVendita
{
    [Required]
    [Key]
    [Column(Order = 1)]
    public int Anno { get; set; }

    [Required]
    [Key]
    [Column("Numero DDT", Order = 2)]
    public string Numero { get; set; } = string.Empty;

    [Required]
    [Key]
    [Column("Numero Riga",Order = 3)]
    public int NumeroRiga { get; set; }

    [Column("Tipo Riga")]
    public string TipoRiga { get; set; } = "I";

    public string IDArticolo { get; set; } = string.Empty;
    public string Descrizione { get; set; } = string.Empty;
    public string Aggiuntiva { get; set; } = string.Empty;
    public string IDUm { get; set; } = string.Empty;
    public string IDMagazzino { get; set; } = string.Empty;

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    [Column("Aliquota IVA")]
    public double IVA { get; set; }

    public double ScL1 { get; set; }
    public double ScL2 { get; set; }
    public double ScL3 { get; set; }

    /// <summary>
    /// Discounts compound on the running amount rather than summing. Quantita 10 and Prezzo 20 give
    /// 200; ScL1 10 leaves 180; ScL2 5 leaves 171; ScL3 0 is skipped, so the result is 171.00, not
    /// the 170 a flat 15% would give. TipoRiga is not checked, so lines of any type get a value.
    /// </summary>
    [NotMapped]
    public double ValoreRiga
    {
        get
        {
            double lvImporto = Quantita * Prezzo;
            if (ScL1 > 0)
                lvImporto = lvImporto - (lvImporto * ScL1 / 100);
            if (ScL2 > 0)
                lvImporto = lvImporto - (lvImporto * ScL2 / 100);
            if (ScL3 > 0)
                lvImporto = lvImporto - (lvImporto * ScL3 / 100);
            return Math.Round(lvImporto,2);
        }
    }

    /// <summary>
    /// Gross amount before any discount, rounded to two decimals. It is 0 for any TipoRiga other
    /// than "I", and the comparison is exact, so "i" also yields 0.
    /// </summary>
    [NotMapped]
    public double ImportoRiga
    {
        get
        {
            if (TipoRiga == "I")
                return Math.Round(Quantita * Prezzo, 2);
            else
                return 0;
        }
    }

    /// <summary>
    /// VAT is taken on ImportoRiga, the undiscounted amount, not on ValoreRiga. For example, 200 at
    /// IVA 22 gives 44.00 even when discounts bring ValoreRiga to 171. Rounding happens on
    /// ImportoRiga and again on this result.
    /// </summary>
    [NotMapped]
    public double IVARiga
    {
        get
        {
            if (TipoRiga == "I")
                return Math.Round(ImportoRiga * IVA / 100, 2);
            else
                return 0;
        }
    }

}

public class DDTVenditaReport
{
    public DateTime Data { get; set; }

    public string Numero { get; set; } = string.Empty;

    public string CodiceCliente { get; set; } = string.Empty;
    public string RagioneSocialeCliente { get; set; } = string.Empty;
    public string IndirizzoCliente { get; set; } = string.Empty;
    public string CAPCliente { get; set; } = string.Empty;
    public string LocalitaCliente { get; set; } = string.Empty;
    public string ProvinciaCliente { get; set; } = string.Empty;
    public string PartitaIVACliente { get; set; } = string.Empty;

    public string RagioneSocialeIndirizzo { get; set; } = string.Empty;
    public string IndirizzoIndirizzo { get; set; } = string.Empty;
    public string CAPIndirizzo { get; set; } = string.Empty;
    public string LocalitaIndirizzo { get; set; } = string.Empty;
    public string ProvinciaIndirizzo { get; set; } = string.Empty;

    public string RagioneSocialeCorriere { get; set; } = string.Empty;

    public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
    public string IndirizzoVELVIMEX { get; set; } = string.Empty;
    public string CAPCLATT { get; set; } = string.Empty;
    public string LocalitaVELVIMEX { get; set; } = string.Empty;
    public string ProvinciaVELVIMEX { get; set; } = string.Empty;
    public string PartitaIVACLATT { get; set; } = string.Empty;

    public string IDArticolo { get; set; } = string.Empty;
    public string Descrizione { get; set; }
    public double Quantita { get; set; }
    public double Prezzo { get; set; }
    /// <summary>
    /// Same cascading discount as ValoreRiga, using Sc1 to Sc3, but the result is not rounded: 3 ×
    /// 3.33 with Sc1 10 returns 8.991, not 8.99.
    /// </summary>
    public double Importo
    {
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

    public int Colli { get; set; }

    public string IDUm { get; set; } = string.Empty;

    public double Sc1 { get; set; }
    public double Sc2 { get; set; }
    public double Sc3 { get; set; }

    /// <summary>
    /// Sconti is a separate text field; nothing in this class builds it from Sc1 to Sc3.
    /// </summary>
    public string Sconti { get; set; } = string.Empty;

    public int Righe { get; set; }

    public double TotaleMerce { get; set; }

    public double TotaleIVA { get; set; }

    public double TotaleDDT { get; set; }
}

/// <summary>
/// One quantity per customer, with no article or date fields. The report form below adds Articolo
/// and the dtStart to dtEnd range.
/// </summary>
public class VenditeGiornaliereVELVIMEX
{
    public string Cliente { get; set; } = string.Empty;
    public double Quantita { get; set; }
}

public class VenditeGiornaliereVELVIMEXReport
{
    public string Cliente { get; set; } = string.Empty;
    public string Articolo { get; set; } = string.Empty;
    public double Quantita { get; set; }

    public DateTime dtStart { get; set; }
    public DateTime dtEnd { get; set; }
}
