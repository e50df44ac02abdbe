/*
 * Shows a ProcessRoleRecipient read-only as the name of the referenced activity, followed by
 * whether it targets that activity's creator or its recipient. The workflow that holds the
 * activity is reached through the hosting page and cached by EnsureActivity, which SetRecipient
 * calls before it fills the text.
 */
using SelleZo.Sequence.Design.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Messaging;
using ProcessRole = SelleZo.Sequence.Security.ProcessRole;
using SelleZo.Sequence.Utility;
using static SelleZo.Sequence.Workflow;
using System;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyProcessRoleRecipientEditor : ReadonlyRecipientEditor
    {
        /// <summary>
        /// The host page's workflow element; it stays null when the page is not a
        /// WorkflowElementPage&lt;Activity&gt;, and while it is null the lookup is repeated on each
        /// call.
        /// </summary>
        private Activity activity;

        private void EnsureActivity()
        {
            if (activity == null)
            {
                var page = SequencePage as WorkflowElementPage<Activity>;

                if (page != null)
                {
                    activity = page.Host.WorkflowElement;
                }
            }
        }

        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ProcessRoleRecipient), recipient);

            EnsureActivity();
            EnsureChildControls();

            var processRoleRecipient = (ProcessRoleRecipient)recipient;
            this.Recipient = processRoleRecipient;

            // ProcessRole.None leaves the text and the description untouched.
            if (processRoleRecipient.ProcessRole != ProcessRole.None)
            {
                if (activity != null && processRoleRecipient.ActivityRef != null)
                {
                    // The reference's ToId is looked up in the workflow of the current activity.
                    var targetActivity = activity.Workflow.GetActivity(processRoleRecipient.ActivityRef.ToId);

                    if (targetActivity != null)
                    {
                        // For example, an activity named Review with the Creator role shows
                        // "Review - Creator"; every role other than Creator gets " - Recipient".
                        Text = targetActivity.Name + (processRoleRecipient.ProcessRole == ProcessRole.Creator ? " - Creator" : " - Recipient");
                        Description = WfUtil.GetActivityDisplayName(targetActivity); 
                    }
                    else
                    {
                        // An unresolved reference shows its id between question marks, for example
                        // "?A7 - Creator?".
                        Text = String.Format("?{0}", processRoleRecipient.ActivityRef.ToId) + (processRoleRecipient.ProcessRole == ProcessRole.Creator ? " - Creator" : " - Recipient") + "?";
                    }
                }
                else
                {
                    // Without a host activity or a reference, only the role suffix is shown, as "?
                    // - Recipient?".
                    Text = "?" + (processRoleRecipient.ProcessRole == ProcessRole.Creator ? " - Creator" : " - Recipient") + "?";
                }
            }
        }
    }
}
