/*
 * Notification payload for a change to an organization role, serialized as a DataContract with the
 * action and, when given, the role's id and name.
 */
using System.Runtime.Serialization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Obs
{
    [DataContract]
    public class OrganizationRoleChangeNotificationMessage : NotificationMessage
    {
        /// <summary>
        /// Private, so callers must choose an action.
        /// </summary>
        private OrganizationRoleChangeNotificationMessage()
        { }

        /// <summary>
        /// With only the action given, RoleId stays 0 and RoleName stays null.
        /// </summary>
        public OrganizationRoleChangeNotificationMessage(OrganizationRoleChangeAction action)
        {
            this.Action = action;
        }

        public OrganizationRoleChangeNotificationMessage(OrganizationRoleChangeAction action, int roleId, string roleName)
        {
            this.Action = action;
            this.RoleId = roleId;
            this.RoleName = roleName;
        }

        [DataMember]
        public OrganizationRoleChangeAction Action
        {
            get;
            set;
        }

        [DataMember]
        public int RoleId
        {
            get;
            set;
        }

        [DataMember]
        public string RoleName
        {
            get;
            set;
        }
    }
}
