namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging.Serializer;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Base for recipients given by organization role and escalation level.
    /// </summary>
    [Serializable]
    public abstract class ObsRecipient : Recipient
    {
        public EscalationLevel EscalationLevel
        {
            get { return this.Get<EscalationLevel>("EscalationLevel"); }
            set { this.Set("EscalationLevel", value); }
        }

        /// <summary>
        /// The stored numeric role ID is kept apart from the one resolved from OrganizationRoleName
        /// below.
        /// </summary>
        public int OrganizationRoleId
        {
            get { return this.Get<int>("OrganizationRoleId"); }
            set { this.Set("OrganizationRoleId", value); }
        }

        private int organizationRoleIdInternal;
        private bool organizationRoleIdInternalSet = false;
        internal int OrganizationRoleIdInternal
        {
            get
            {
                // Resolves the role by name on first need; a failed lookup is not cached and is
                // retried on the next read.
                if (!organizationRoleIdInternalSet && !string.IsNullOrEmpty(OrganizationRoleName))
                {
                    var role = 
                        WorkflowRuntime.Engine.GetService<IObsService3>().GetOrganizationRoleByName(OrganizationRoleName);
                    if (role != null)
                    {
                        organizationRoleIdInternal = role.RoleId;
                        organizationRoleIdInternalSet = true;
                    }
                }
                return organizationRoleIdInternal;
            }
        }

        /// <summary>
        /// Gets or sets the name of the organization role.
        /// </summary>
        /// <value>The name of the organization role.</value>
        public string OrganizationRoleName
        {
            get { return this.Get<string>("OrganizationRoleName"); }
            set
            {
                // Clearing the flag forces a fresh lookup on the next read; the old ID stays until
                // that lookup succeeds.
                if (value != this.Get<string>("OrganizationRoleName"))
                {
                    organizationRoleIdInternalSet = false;
                }

                this.Set("OrganizationRoleName", value);
            }
        }

        /// <summary>
        /// Gets the organization role id.
        /// </summary>
        public int GetOrganizationRoleId()
        {
            return OrganizationRoleIdInternal;
        }

        /// <summary>
        /// Determines whether the specified <see cref="SelleZo.Sequence.Messaging.Recipient"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="SelleZo.Sequence.Messaging.Recipient"/> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="SelleZo.Sequence.Messaging.Recipient"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Recipient other)
        {
            ObsRecipient recipient = other as ObsRecipient;
            // Null from the cast relies on base.Equals returning false before the role name is
            // read; the numeric role ID is ignored.
            return base.Equals(recipient) && this.OrganizationRoleName == recipient.OrganizationRoleName && this.EscalationLevel.Equals(recipient.EscalationLevel);
        }
    }
}
