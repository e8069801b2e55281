/*
 * Database entity holding one user's access, session and refresh tokens and the time of the last
 * refresh. It is tied to a User through UserId, and the database generates Id. JsonIgnore keeps
 * User, UserId and CurrentAccess out of JSON, and NotMapped keeps CurrentAccess out of the
 * database.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ZenbeTra.Models
{
    public class UserCredentials
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        // Entity derived properties.
        [JsonIgnore]
        [ForeignKey("UserId")]
        [InverseProperty("Credentials")]
        public User User { get; set; }
        // Database derived properties.
        [JsonIgnore]
        public int UserId { get; set; }
        // Class derived properties.
        public string AccessToken { get; set; }
        public string SessionToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime LastRefresh { get; set; }
        [NotMapped]
        [JsonIgnore]
        public AccessType CurrentAccess { get; set; }
    }
}
