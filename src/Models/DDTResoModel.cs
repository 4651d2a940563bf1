/*
 * Entity classes for returned delivery notes: a header keyed by Anno and Numero, linked to a
 * supplier through CodiceFornitore and holding its line rows in Righe; a line class keyed by the
 * same two values plus NumeroRiga; and a flat report row. The header's totals are not stored in
 * the table, and no code in these classes fills them. DDTResoReport carries header, supplier, a
 * second block of address fields and line fields together in one object.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models;

[Table("Testate DDT Reso")]
public class DDTReso
{
    /// <summary>
    /// Anno and Numero are both marked as keys, with column orders 1 and 2, so a note number
    /// identifies a document only together with its year.
    /// </summary>
    [Key]
    [Required]
    [Column("Anno", Order = 1)]
    public int Anno { get; set; }

    [Key]
    [Required]
    [Column("Numero DDT",Order = 2)]
    public string Numero { get; set; } = string.Empty;

    [Column("Data DDT")]
    public DateTime Data { get; set; }

    [Column("Codice Fornitore")]
    [ForeignKey("Fornitore")]
    public string CodiceFornitore { get; set; } = string.Empty;
    /// <summary>
    /// Starts unset and is loaded by key. CodiceFornitore is the foreign key column behind it.
    /// </summary>
    public virtual Fornitore Fornitore { get; set; } = null!;

    [Column("Trasporto a Cura")]
    public string TrasportoACura { get; set; } = string.Empty;

    [Column("Aspetto dei Beni")]
    public string AspettoBeni { get; set; } = string.Empty;

    [Column("Numero Colli")]
    public int Colli { get; set; }

    public string Corriere { get; set; } = string.Empty;

    public virtual ICollection<DettaglioDDTReso> Righe { get; set; } = new List<DettaglioDDTReso>();

    /// <summary>
    /// NumeroRighe and the three totals below are NotMapped. They are never read from or written to
    /// the table, and they hold 0 until a caller assigns them.
    /// </summary>
    [NotMapped]
    public int NumeroRighe { get; set; }

    [NotMapped]
    public double TotaleMerce { get; set; }

    [NotMapped]
    public double TotaleIVA { get; set; }

    [NotMapped]
    public double TotaleDDT { get; set; }
}

[Table("Dettaglio DDT Reso")]
public class DettaglioDDTReso
{
    /// <summary>
    /// Each line carries its header's Anno and Numero plus NumeroRiga as a three-part key, so
    /// NumeroRiga only needs to be unique within one note.
    /// </summary>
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

    /// <summary>
    /// New lines default to TipoRiga "I", the only value the sales line amounts in this namespace
    /// treat as a priced row.
    /// </summary>
    [Column("Tipo Riga")]
    public string TipoRiga { get; set; } = "I";

    public string? IDArticolo { get; set; }
    public string? Descrizione { get; set; }
    public string? Aggiuntiva { get; set; }
    public string? IDUm { get; set; }

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    [Column("Aliquota IVA")]
    public double IVA { get; set; }
    public double ScL1 { get; set; }
    public double ScL2 { get; set; }
    public double ScL3 { get; set; }

    public string? IDMagazzino { get; set; }
}


public class DDTResoReport
{
    public DateTime Data { get; set; }

    public string Numero { get; set; } = string.Empty;

    public string CodiceFornitore { get; set; } = string.Empty;
    public string RagioneSocialeFornitore { get; set; } = string.Empty;
    public string IndirizzoFornitore { get; set; } = string.Empty;
    public string CAPFornitore { get; set; } = string.Empty;
    public string LocalitaFornitore { get; set; } = string.Empty;
    public string ProvinciaFornitore { get; set; } = string.Empty;

    public string RagioneSocialeVELVIMEX { get; set; } = string.Empty;
    public string IndirizzoVELVIMEX { get; set; } = string.Empty;
    public string CAPCLATT { get; set; } = string.Empty;
    public string LocalitaVELVIMEX { get; set; } = string.Empty;
    public string ProvinciaVELVIMEX { get; set; } = string.Empty;

    public string? Descrizione { get; set; }

    public double Quantita { get; set; }
    public double Prezzo { get; set; }

    /// <summary>
    /// Quantita times Prezzo with no discount applied and no rounding; for example, 3 × 12.5 =
    /// 37.5.
    /// </summary>
    public double Importo => Quantita * Prezzo;

    public double AliquotaIVA { get; set; }

    public string IDArticolo { get; set; } = string.Empty;

    public string IDUm { get; set; } = string.Empty;

    public string RagioneSocialeCorriere { get; set; } = string.Empty;

    public int Righe { get; set; }

    public double TotaleMerce { get; set; }

    public double TotaleIVA { get; set; }

    public double Colli { get; set; }
}
