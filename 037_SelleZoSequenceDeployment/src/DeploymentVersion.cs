/*
 * Holds the details of one stored version: its name, the workflow it belongs to, free-text
 * comments and remarks, when it was stored and by which user. Most setters are internal, so
 * callers outside the assembly can only read those values after construction.
 */
using System;

namespace SelleZo.Sequence.Deployment
{
    public sealed class DeploymentVersion
    {
        /// <summary>
        /// The public constructor does not take an id, so this stays 0 until code in the same
        /// assembly assigns it.
        /// </summary>
        private int id;
        private string name;
        private Guid workflowId;
        private string workflowName;
        private string comments;
        private string remarks;
        private DateTime storedAt;
        private int userId;
        private string userDisplayName;

        /// <summary>
        /// Leaves every field at its default (null strings, zero ids, Guid.Empty,
        /// DateTime.MinValue) for assembly code to fill through the internal setters.
        /// </summary>
        internal DeploymentVersion()
        {
        }

        /// <summary>
        /// Stores each argument as given, with no checks, so null strings are kept.
        /// </summary>
        public DeploymentVersion(string name, Guid workflowId, string workflowName, string comments, string remarks, DateTime storedAt, int userId, string userDisplayName)
        {
            this.name = name;
            this.workflowId = workflowId;
            this.workflowName = workflowName;
            this.comments = comments;
            this.remarks = remarks;
            this.storedAt = storedAt;
            this.userId = userId;
            this.userDisplayName = userDisplayName;
        }

        public int Id
        {
            get { return id; }
            internal set { id = value; }
        }

        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }

        public Guid WorkflowId
        {
            get { return workflowId; }
            internal set { workflowId = value; }
        }

        public string WorkflowName
        {
            get { return workflowName; }
            internal set { workflowName = value; }
        }

        /// <summary>
        /// Comments and Remarks are the only properties any caller may change.
        /// </summary>
        public string Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        public DateTime StoredAt
        {
            get { return storedAt; }
            internal set { storedAt = value; }
        }

        public int UserId
        {
            get { return userId; }
            internal set { userId = value; }
        }

        public string UserDisplayName
        {
            get { return userDisplayName; }
            internal set { userDisplayName = value; }
        }
    }
}
