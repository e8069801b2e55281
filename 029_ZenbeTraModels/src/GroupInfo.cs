/*
 * Holds a user group's id, name, description and permission list, and copies itself through Clone.
 */
using System.Collections.Generic;

namespace ZenbeTra.Models
{
    public class GroupInfo : System.ICloneable
    {
        #region Properties
        public int Id { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public List<PermissionModel> PermissionList { get; set; }
        #endregion

        #region Methods

        public object Clone()
        {
            GroupInfo clone = new GroupInfo
            {
                Id = Id,
                GroupName = GroupName,
                Description = Description,
                PermissionList = new List<PermissionModel>(),
            };

            // The clone gets its own list, but the PermissionModel objects in it are shared with
            // the original, so editing one permission shows in both. A null PermissionList throws
            // here.
            PermissionList.ForEach(p => clone.PermissionList.Add(p));
            return clone;
        }
        #endregion
    }
}
