/*
 * A single named permission with an id and an on/off flag.
 */
namespace ZenbeTra.Models
{
    public class PermissionModel
    {
        #region Properties
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        #endregion
    }
}
