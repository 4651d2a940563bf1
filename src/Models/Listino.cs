/*
 * Price-list entity keyed by IDListino, IDArticolo and Scaglione, so one article can have several
 * prices in the same list, one per Scaglione value. It reads the article's description and VAT
 * type through the Articolo navigation and also carries NotMapped fields that are never stored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models;

[Table("Listini")]
public class Listino
{
    [Key]
    [Required]
    [Column(Order = 1)]
    public string IDListino { get; set; } = string.Empty;

    [Key]
    [Required]
    [Column(Order = 2)]
    [ForeignKey("Articolo")]
    public string IDArticolo { get; set; } = string.Empty;
    private Articolo? _articolo;
    /// <summary>
    /// Reads as an empty Articolo while none is set, so DescrizioneArticolo and IDTipoIVA can be read on a fresh row.
    /// </summary>
    public virtual Articolo Articolo { get => _articolo ?? new Articolo(); set => _articolo = value; }

    [Key]
    [Required]
    [Column(Order = 3)]
    public double Scaglione { get; set; }

    /// <summary>
    /// Prezzo is decimal, while the five discounts and QtaMinima are nullable doubles, so a missing
    /// discount stays null instead of 0.
    /// </summary>
    public decimal Prezzo { get; set; }
    public double? ScL1 { get; set; }
    public double? ScL2 { get; set; }
    public double? ScL3 { get; set; }
    public double? ScL4 { get; set; }
    public double? ScL5 { get; set; }

    [Column("Qta Minima")]
    public double? QtaMinima { get; set; }

    /// <summary>
    /// Because Articolo never reads as null, this returns the empty article's Descrizione when none
    /// is set rather than failing on a null reference.
    /// </summary>
    [NotMapped]
    public string DescrizioneArticolo { get { return Articolo.Descrizione; } }

    [NotMapped]
    public string DescrizioneArticoloRicerca { get; set; }
    [NotMapped]
    public string IDTipoIVA { get { return Articolo.IDTipoIVA; } }

    [NotMapped]
    public bool ModificaInTuttiIListini { get; set;}

    [NotMapped]
    public decimal VariazionePercentuale { get; set;}

    [NotMapped]
    public decimal VariazioneImporto { get; set;}
}
