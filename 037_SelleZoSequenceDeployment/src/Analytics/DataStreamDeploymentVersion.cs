/*
 * Holds the stored metadata for one version of a data stream deployment: its name, target data
 * stream, comments, remarks, storage time and the user who stored it. Code outside the assembly
 * can read every field but can only change Comments and Remarks. The rest are written through
 * internal setters.
 */
namespace SelleZo.Sequence.Deployment.Analytics
{
    using System;

    public class DataStreamDeploymentVersion
    {
        private int id;
        private string name;
        private Guid dataStreamId;
        private string dataStreamName;
        private string comments;
        private string remarks;
        private DateTime storedAt;
        private int userId;
        private string userDisplayName;

        /// <summary>
        /// Leaves every field at its default, so Id and UserId are 0, strings are null and StoredAt
        /// is DateTime.MinValue. Code in the assembly then fills them in through the internal
        /// setters.
        /// </summary>
        internal DataStreamDeploymentVersion()
        {
        }

        /// <summary>
        /// The solutionId and solutionName parameters become DataStreamId and DataStreamName. Id is
        /// not set here and stays 0 until code in the assembly assigns it.
        /// </summary>
        public DataStreamDeploymentVersion(string name, Guid solutionId, string solutionName, string comments, string remarks, DateTime storedAt, int userId, string userDisplayName)
        {
            this.name = name;
            this.dataStreamId = solutionId;
            this.dataStreamName = solutionName;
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

        public Guid DataStreamId
        {
            get { return dataStreamId; }
            internal set { dataStreamId = value; }
        }

        public string DataStreamName
        {
            get { return dataStreamName; }
            internal set { dataStreamName = value; }
        }
        /// <summary>
        /// Comments and Remarks are the only properties with public setters.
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
