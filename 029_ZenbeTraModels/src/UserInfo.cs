/*
 * Holds a user's account data, group and permissions, and can be copied two ways: Clone and the
 * copy constructor. Both build a new permission list but share the PermissionModel objects and the
 * GroupInfo instance with the source, so a change to those shows in both. Both also set
 * LastPassword to the source's current Password.
 */
using System;
using System.Collections.Generic;

namespace ZenbeTra.Models
{
    public class UserInfo : System.ICloneable
    {
        #region Properties
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LastPassword { get; set; }
        public GroupInfo GroupInfo { get; set; }
        public string Description { get; set; }
        public List<PermissionModel> PermissionList { get; set; }
        public bool IsReusable { get; set; }
        public DateTime LastRevision { get; set; }
        public bool HasAnonymousLogin { get; set; }
        #endregion

        #region Methods
        public object Clone()
        {
            UserInfo clone = new UserInfo
            {
                Id = Id,
                Username = Username,
                Password = Password,
                LastPassword = Password,
                GroupInfo = this.GroupInfo,
                Description = Description,
                PermissionList = new List<PermissionModel>(),
                IsReusable = IsReusable,
                LastRevision = LastRevision,
                HasAnonymousLogin = HasAnonymousLogin
            };

            // A null PermissionList on the source throws here.
            PermissionList.ForEach(p => clone.PermissionList.Add(p));
            return clone;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// A new user starts with empty strings, an empty group and permission list, IsReusable
        /// true, anonymous login off, and LastRevision set to the local current time.
        /// </summary>
        public UserInfo()
        {
            Id = 0;
            Username = string.Empty;
            Password = string.Empty;
            LastPassword = string.Empty;
            this.GroupInfo = new GroupInfo();
            Description = string.Empty;
            PermissionList = new List<PermissionModel>();
            IsReusable = true;
            LastRevision = DateTime.Now;
            HasAnonymousLogin = false;
        }
        /// <summary>
        /// oldUserInfo and its PermissionList must not be null, or this constructor throws.
        /// </summary>
        public UserInfo(UserInfo oldUserInfo)
        {
            Id = oldUserInfo.Id;
            Username = oldUserInfo.Username;
            Password = oldUserInfo.Password;
            LastPassword = oldUserInfo.Password;
            this.GroupInfo = oldUserInfo.GroupInfo;
            Description = oldUserInfo.Description;
            PermissionList = new List<PermissionModel>();
            PermissionList.AddRange(oldUserInfo.PermissionList);
            IsReusable = oldUserInfo.IsReusable;
            LastRevision = oldUserInfo.LastRevision;
            HasAnonymousLogin = oldUserInfo.HasAnonymousLogin;
        }
        #endregion
    }
}
