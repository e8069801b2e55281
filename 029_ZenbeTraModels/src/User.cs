using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    /// <summary>
    /// A local or cloud account with its devices, favourite views, settings and tokens.
    /// </summary>
    public class User
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public UserType Type { get; set; }

        [InverseProperty("User")]
        public List<Device> Devices { get; set; } = new();

        [InverseProperty("User")]
        public List<FavoriteView> FavoriteViews { get; set; } = new();

        [InverseProperty("User")]
        public UserSettings Settings { get; set; }

        [InverseProperty("User")]
        public UserCredentials Credentials { get; set; }
    }
}
