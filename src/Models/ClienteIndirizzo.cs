/*
 * Maps shipping addresses with a composite key of customer code (order 1) then address code (order
 * 2), so an address code may repeat across customers but not within one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Shipping address of a customer, keyed by customer code plus address code.
    /// </summary>
    [Table("Clienti Indirizzi")]
    public class ClienteIndirizzo
    {
        [Required]
        [Key]
        [Column("Codice Cliente", Order = 1)]
        public string CodiceCliente { get; set; } = string.Empty;

        [Required]
        [Key]
        [Column("Codice Indirizzo", Order = 2)]
        public string CodiceIndirizzo { get; set; } = string.Empty;

        /// <summary>
        /// Only the name is required; the address, CAP, locality, province and phone parts may all
        /// be null.
        /// </summary>
        [Required]
        [Column("Ragione Sociale")]
        [MaxLength(50)]
        public string RagioneSociale { get; set; } = string.Empty;
        [MaxLength(50)]
        public string? Indirizzo { get; set; }
        [MaxLength(6)]
        public string? CAP { get; set; }
        [MaxLength(50)]
        public string? Localita { get; set; }
        [MaxLength(4)]
        public string? Provincia { get; set; }
        [MaxLength(30)]
        public string? Telefono { get; set; }
    }
}
