/*
 * Immutable description of an organization role: id, name, title, description and two flags.
 * Properties have private setters and are filled once by the internal constructor. The public
 * constructor chains to it with IsSystem fixed to false. Clone returns a shallow member-wise copy.
 */
using System;

namespace SelleZo.Sequence.Obs
{
    public sealed class OrganizationRole : ICloneable
    {
        public OrganizationRole(int roleId,
                                string roleName,
                                string roleTitle,
                                string roleDesctiption,
                                bool isDistinct)

            : this(roleId, roleName, roleTitle, roleDesctiption, isDistinct, false)
        {
        }

        /// <summary>
        /// The only way to set IsSystem to true is through this internal overload.
        /// </summary>
        internal OrganizationRole(int roleId,
                                  string roleName,
                                  string roleTitle,
                                  string roleDesctiption,
                                  bool isDistinct,
                                  bool isSystemRole)
        {
            this.RoleId = roleId;
            this.RoleName = roleName;
            this.RoleTitle = roleTitle;
            this.RoleDesctiption = roleDesctiption;
            this.IsDistinctInGroup = isDistinct;
            this.IsSystem = isSystemRole;
        }

        public int RoleId
        {
            get;
            private set;
        }

        public string RoleName
        {
            get;
            private set;
        }

        public string RoleTitle
        {
            get;
            private set;
        }

        public string RoleDesctiption
        {
            get;
            private set;
        }

        public bool IsDistinctInGroup
        {
            get;
            private set;
        }

        public bool IsSystem
        {
            get;
            private set;
        }

        #region IClonable Members

        Object ICloneable.Clone() { return this.Clone(); }

        /// <summary>
        /// A shallow copy is enough because every field is a string, int or bool, so the copy
        /// shares no mutable state with the original.
        /// </summary>
        public OrganizationRole Clone()
        {
            return (OrganizationRole)this.MemberwiseClone();
        }

        #endregion
    }

}
