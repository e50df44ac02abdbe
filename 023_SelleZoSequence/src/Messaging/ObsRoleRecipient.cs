namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging.Serializer;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Tracing;
    using SelleZo.Sequence.Utility;

    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.ObsRoleRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class ObsRoleRecipient : ObsRecipient
    {
        [Obsolete]
        public int RecipientOrganizationRoleId
        {
            get { return this.Get<int>("RecipientOrganizationRoleId"); }
            set { this.Set("RecipientOrganizationRoleId", value); }
        }

        /// <summary>
        /// Role ID resolved from the role name and cached until the name changes.
        /// </summary>
        private int recipientOrganizationRoleIdInternal;
        private bool recipientOrganizationRoleIdInternalSet = false;
        internal int RecipientOrganizationRoleIdInternal
        {
            get
            {
                // Only a successful lookup is cached; an unknown name is looked up again on every
                // read and yields 0 or the last resolved ID.
                if (!recipientOrganizationRoleIdInternalSet && !string.IsNullOrEmpty(RecipientOrganizationRoleName))
                {
                    var role =
                        WorkflowRuntime.Engine.GetService<IObsService3>().GetOrganizationRoleByName(RecipientOrganizationRoleName);
                    if (role != null)
                    {
                        recipientOrganizationRoleIdInternal = role.RoleId;
                        recipientOrganizationRoleIdInternalSet = true;
                    }
                }
                return recipientOrganizationRoleIdInternal;
            }
        }


        /// <summary>
        /// Gets or sets the name of the recipient organization role.
        /// </summary>
        /// <value>The name of the recipient organization role.</value>
        public string RecipientOrganizationRoleName
        {
            get { return this.Get<string>("RecipientOrganizationRoleName"); }
            set
            {
                // A changed name clears the cached ID so the next read resolves it again; setting
                // the same name keeps it.
                if (value != this.Get<string>("RecipientOrganizationRoleName"))
                {
                    recipientOrganizationRoleIdInternalSet = false;
                }

                this.Set("RecipientOrganizationRoleName", value);
            }
        }


        /// <summary>
        /// Gets the recipient type display name.
        /// </summary>
        /// <value>The recipient type display name.</value>
        public override string RecipientTypeDisplayName
        {
            get
            {
                return "Employee Role";
            }
        }

        /// <summary>
        /// Creates the recipients.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="activityInstance">The activity instance.</param>
        /// <param name="engine">The engine.</param>
        public override IEnumerable<RecipientCreationResult> CreateRecipients(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            // The messaging service expands the role into concrete recipients.
            return engine.GetServiceWithCheck<IMessagingInternalService>().CreateObsRoleRecipient(this);
        }

        /// <summary>
        /// Gets the recipient organization role id.
        /// </summary>
        public int GetRecipientOrganizationRoleId()
        {
            return RecipientOrganizationRoleIdInternal;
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
            ObsRoleRecipient recipient = other as ObsRoleRecipient;
            // Compares by role name, not the resolved ID, so two recipients for the same role are
            // equal before resolution.
            return base.Equals(recipient) && this.RecipientOrganizationRoleName == recipient.RecipientOrganizationRoleName;
        }
    }
}
