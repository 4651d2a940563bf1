using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// Account of the reserved area, keyed by UserName. Role is "A" or "U"; for an agent user
    /// Codice is the agent's code.
    /// </summary>
    [Table("Users")]
    public class User
    {
        [Required]
        [Key]
        [MaxLength(50)]
        public string UserName { get; set; } = string.Empty;
        [Required]
        [MaxLength(128)]
        public string Denominazione { get; set; } = string.Empty;
        [Required]
        [MaxLength(128)]
        public string Password { get; set; } = string.Empty;
        [Required]
        public string Role { get; set; } = string.Empty;
        [Required]
        [MaxLength(50)]
        public string Codice { get; set; } = string.Empty;
        public string? EMail { get; set; }
        public DateTime DataScadenzaValidita { get; set; }

        /// <summary>
        /// Not stored: the bearer token the data service returns with a successful login.
        /// </summary>
        [NotMapped]
        public string? Token { get; set; }
    }
}
