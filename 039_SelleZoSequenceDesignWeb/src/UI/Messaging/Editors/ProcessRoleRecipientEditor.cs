namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    using System;
    using System.Linq;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Messaging;

    using ProcessRole = SelleZo.Sequence.Security.ProcessRole;
    using Activities = SelleZo.Sequence.Activities; // found before the SelleZo.Sequence.Design.Web.UI.Activities namespace
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Security;

    /// <summary>
    /// A control for editing the <see cref="Recipient"/> for the <see cref="ProcessRoleRecipient"/> type.
    /// </summary>
    public class ProcessRoleRecipientEditor : ComboBoxRecipientEditor
    {
        private Activity activity;

        /// <summary>
        /// Gets the <see cref="Workflow"/> the <see cref="activity"/> is a part of.
        /// </summary>
        private Workflow Workflow
        {
            get
            {
                // The activity is resolved lazily from the hosting page, so this is null when the
                // control is not on an activity element page.
                EnsureActivity();

                if (activity != null)
                {
                    return activity.Workflow;
                }

                return null;
            }
        }

        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.EmptyMessage = "Select Activity and Process Role";

            // Matching is case-insensitive so typed text finds activity names regardless of case.
            this.IsCaseSensitive = false;

            ObjectDataSource processRolesDataSource = new ObjectDataSource(typeof(ProcessRoleRecipientsDataSource).FullName, "GetRecipients");
            processRolesDataSource.ID = "dsProcessRolesDataSource";
            // The workflow is handed to GetRecipients as its "workflow" parameter through this
            // event.
            processRolesDataSource.Selecting += OnDsProcessRolesDataSourceSelecting;

            this.DataSourceID = "dsProcessRolesDataSource";
            this.DataValueField = "Id";
            this.DataTextField = "Text";
            this.DataDescriptionField = "Description";

            this.Controls.Add(processRolesDataSource);

            ChildControlsCreated = true;
        }

        /// <summary>
        /// Updates this control state from the supplied <see cref="Recipient"/>.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to set.</param>
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ProcessRoleRecipient), recipient);

            EnsureChildControls();

            ProcessRoleRecipient processRoleRecipient = (ProcessRoleRecipient)recipient;

            Recipient = processRoleRecipient;

            // A missing reference or an empty activity id falls back to the base handling instead
            // of a lookup.
            if (processRoleRecipient.ActivityRef != null && processRoleRecipient.ActivityRef.ToId != Guid.Empty)
            {
                // This assumes Workflow is not null; on a page without an activity host this line
                // throws.
                var reffedActivity = this.Workflow.GetActivity(processRoleRecipient.ActivityRef.ToId);

                if (reffedActivity != null)
                {
                    // Values are a one-letter prefix plus the activity id: "C" for Creator and "R"
                    // for Recipient, e.g. "C" followed by the activity GUID. Save parses this same
                    // format.
                    SelectedValue = processRoleRecipient.ProcessRole == ProcessRole.Creator ? "C" + processRoleRecipient.ActivityRef.ToId : "R" + processRoleRecipient.ActivityRef.ToId;
                    Text = reffedActivity.Name + (processRoleRecipient.ProcessRole == ProcessRole.Creator ? " - Creator" : " - Recipient");
                }
                else
                {
                    base.SetRecipient(recipient);
                }
            }
            else
            {
                base.SetRecipient(recipient);
            }
        }

        /// <summary>
        /// Updates the supplied <see cref="Recipient"/> from this control state.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to save.</param>
        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ProcessRoleRecipient), recipient);

            EnsureChildControls();

            ProcessRoleRecipient processRoleRecipient = (ProcessRoleRecipient)recipient;

            // Any value not starting with "C" is treated as Recipient, including an empty
            // selection.
            processRoleRecipient.ProcessRole = SelectedValue.StartsWith("C") ? ProcessRole.Creator : ProcessRole.Recipient;

			Guid activityId;
			// The prefix letter is dropped before parsing; if the rest is not a GUID the existing
			// ActivityRef is kept unchanged.
			if (SelectedValue.Length > 1 && Guid.TryParse(SelectedValue.Substring(1), out activityId))
			{
				processRoleRecipient.ActivityRef = new ActivityReference(activityId);
			}
        }

        /// <summary>
        /// Called when the process roles data source is selecing data.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A <see cref="ObjectDataSourceSelectingEventArgs"/> that contains the event data.</param>
        private void OnDsProcessRolesDataSourceSelecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            EnsureActivity();

            e.InputParameters["workflow"] = Workflow;
        }

        /// <summary>
        /// Gets the <see cref="activity"/>.
        /// </summary>
        private void EnsureActivity()
        {
            if (activity == null)
            {
                WorkflowElementPage<Activity> aPage = SequencePage as WorkflowElementPage<Activity>;
                if (aPage != null)
                {
                    activity = aPage.Host.WorkflowElement;
                }
            }
        }

        /// <summary>
        /// A class for providing a <see cref="ProcessRoleRecipient"/>'s data source.
        /// </summary>
        private class ProcessRoleRecipientsDataSource
        {
            /// <summary>
            /// Creates a datasource of the <paramref name="workflow"/>'s activities and their associated owners and observers, sorted by label.
            /// </summary>
            /// <param name="workflow">The <see cref="Workflow"/>.</param>
            /// <returns>The data source.</returns>
            public object GetRecipients(Workflow workflow)
            {
                // Every activity except start and end events offers a Creator entry.
                var activityRoles = workflow.Activities
                    .Where(act => !(act is Activities.StartEventActivity) && !(act is Activities.EndEventActivity))
                    .Select(activity => new { Id = "C" + activity.Id, Text = activity.Name + " - Creator", Description = activity.GetActivityDisplayName() });

                // Only message activities offer a Recipient entry, so a message activity appears
                // twice, once per role.
                var messageRoles = workflow.Activities
                    .Where(act => act is Activities.IMessageActivity)
                    .Select(activity => new { Id = "R" + activity.Id, Text = activity.Name + " - Recipient", Description = activity.GetActivityDisplayName() });

                // Both lists are merged and sorted by display text so each activity's two entries
                // sit side by side.
                return activityRoles.Concat(messageRoles).OrderBy(t => t.Text).ToList();
            }
        }
    }
}
