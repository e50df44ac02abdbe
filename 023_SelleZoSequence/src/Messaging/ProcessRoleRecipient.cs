/*
 * Supplies user ids for a process role by scanning the workflow instance's activity instances for
 * those of the referenced activity. For each match it takes the fetching user when the role is
 * Recipient and the creating user otherwise, keeping each id once. Equality requires the same role
 * and the same target activity id.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Security;

    /// <summary>
    /// The user who plays a process role in an activity of the instance: the one who created the
    /// referenced activity's instances (Creator) or the one who received them (Recipient).
    /// </summary>
    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.ProcessRoleRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class ProcessRoleRecipient : UserRecipientBase
    {
        public ProcessRole ProcessRole
        {
            get { return Get<ProcessRole>("ProcessRole"); }
            set { Set("ProcessRole", value); }
        }

        public ActivityReference ActivityRef
        {
            get { return Get<ActivityReference>("ActivityRef"); }
            set { Set("ActivityRef", value); }
        }

        public override string RecipientTypeDisplayName
        {
            get { return "Process Role"; }
        }

        protected override IEnumerable<int> GetUserIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            var userIds = new List<int>();
            // Without an activity reference or a workflow instance there is nothing to scan, so no
            // users are returned.
            if (ActivityRef == null || workflowInstance == null)
            {
                return userIds;
            }

            foreach (ActivityInstance instance in workflowInstance.ActivityInstances)
            {
                // Instances match by ToId, so every instance of that activity counts: an activity
                // run three times can yield up to three users.
                if (instance.ActivityId != ActivityRef.ToId)
                {
                    continue;
                }

                // The recipient of an activity is the user who took it (fetched it).
                IUserInfo user = ProcessRole == ProcessRole.Recipient ? instance.FetchedBy : instance.CreatedBy;
                // Null users, id 0 and repeated ids are skipped, so the ids are distinct and in
                // first-seen order.
                if (user != null && user.UserId != 0 && !userIds.Contains(user.UserId))
                {
                    userIds.Add(user.UserId);
                }
            }

            return userIds;
        }

        public override bool Equals(Recipient other)
        {
            ProcessRoleRecipient recipient = other as ProcessRoleRecipient;
            // Two null activity references match, while one null and one set reference do not.
            return base.Equals(recipient) && ProcessRole == recipient.ProcessRole
                && (ActivityRef == null ? recipient.ActivityRef == null : recipient.ActivityRef != null && ActivityRef.ToId == recipient.ActivityRef.ToId);
        }
    }
}
