/*
 * Represents a recipient that points at a single organization group by its OrgId, which is kept in
 * the base property store. When a Context is available, the group is looked up through IObsService
 * to get its display name and path. GetDepartmentIds passes only that one id to the base class.
 * Equality adds an OrgId check on top of the base comparison.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging.Serializer;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Tracing;
    using SelleZo.Sequence.Utility;

    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.GroupRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class DepartmentRecipient : DepartmentRecipientBase
    {
        [ObsRecipientValidation]
        public int OrgId
        {
            // The value is read from and written to the inherited property store under the key
            // "OrgId".
            get { return this.Get<int>("OrgId"); }
            set { this.Set("OrgId", value); }
        }

        public override string Name
        {
            get
            {
                string name = base.Name;

                // Without a Context there is no provider to query, so the name stays whatever
                // base.Name holds.
                if (this.Context != null)
                {
                    var group = this.Context.Provider.GetService<IObsService>().GetGroupById(this.OrgId);
                    if (group != null)
                    {
                        name = group.DisplayName;
                    }
                }

                // This fallback applies when no group was found and base.Name is empty; for
                // example, an OrgId of 17 yields "?17?".
                if (string.IsNullOrEmpty(name))
                {
                    name = string.Format("?{0}?", this.OrgId);
                }

                return name;
            }
            set { base.Name = value; }
        }

        public string Path
        {
            get
            {
                string path = null;
                // Unlike Name, Path has no fallback and returns null when there is no Context or
                // the group is unknown.
                if (this.Context != null)
                {
                    var group = this.Context.Provider.GetService<IObsService>().GetGroupById(this.OrgId);
                    if (group != null)
                    {
                        path = group.Path;
                    }
                }
                return path;
            }
        }


        [Obsolete]
        public byte QueueType
        {
            get { return this.Get<byte>("QueueType"); }
            set { this.Set("QueueType", value); }
        }

        public override string RecipientTypeDisplayName
        {
            get
            {
                return "Group";
            }
        }

        public override string ToString()
        {
            string name = Name;
            if (!string.IsNullOrEmpty(name)) { return name; }
            return "?";
        }

        protected override IEnumerable<int> GetDepartmentIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            // The list always has exactly one element, so there is no nesting or expansion at this
            // level.
            return new int[] { this.OrgId };
        }

        public override bool Equals(Recipient other)
        {
            DepartmentRecipient recipient = other as DepartmentRecipient;
            // The base comparison is evaluated first, and OrgId is then compared only when it
            // succeeds.
            return base.Equals(recipient) && this.OrgId == recipient.OrgId;
        }
    }
}
