/*
 * Holds one stored version of a solution's deployment package: its name, the solution it belongs
 * to, free-text comments and remarks, when it was stored and which user stored it.
 */
using System;

namespace SelleZo.Sequence.Deployment.Solutions
{
	public sealed class SolutionDeploymentVersion
	{
		/// <summary>
		/// The public constructor does not set the id, so it stays 0 until assembly code assigns
		/// it.
		/// </summary>
		private int id;

		private string name;

		private Guid solutionId;

		private string solutionName;

		private string comments;

		private string remarks;

		private DateTime storedAt;

		private int userId;

		private string userDisplayName;

		public int Id
		{
			get
			{
				return this.id;
			}
			internal set
			{
				this.id = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			internal set
			{
				this.name = value;
			}
		}

		public Guid SolutionId
		{
			get
			{
				return this.solutionId;
			}
			internal set
			{
				this.solutionId = value;
			}
		}

		public string SolutionName
		{
			get
			{
				return this.solutionName;
			}
			internal set
			{
				this.solutionName = value;
			}
		}

		/// <summary>
		/// Comments and Remarks are the only properties that callers outside this assembly can
		/// change, matching the two text fields that UpdateDeploymentVersion writes.
		/// </summary>
		public string Comments
		{
			get
			{
				return this.comments;
			}
			set
			{
				this.comments = value;
			}
		}

		public string Remarks
		{
			get
			{
				return this.remarks;
			}
			set
			{
				this.remarks = value;
			}
		}

		public DateTime StoredAt
		{
			get
			{
				return this.storedAt;
			}
			internal set
			{
				this.storedAt = value;
			}
		}

		public int UserId
		{
			get
			{
				return this.userId;
			}
			internal set
			{
				this.userId = value;
			}
		}

		public string UserDisplayName
		{
			get
			{
				return this.userDisplayName;
			}
			internal set
			{
				this.userDisplayName = value;
			}
		}

		/// <summary>
		/// Lets assembly code build an empty instance and fill it through the internal setters.
		/// </summary>
		internal SolutionDeploymentVersion()
		{
		}

		public SolutionDeploymentVersion(string name, Guid solutionId, string solutionName, string comments, string remarks, DateTime storedAt, int userId, string userDisplayName)
		{
			this.name = name;
			this.solutionId = solutionId;
			this.solutionName = solutionName;
			this.comments = comments;
			this.remarks = remarks;
			this.storedAt = storedAt;
			this.userId = userId;
			this.userDisplayName = userDisplayName;
		}
	}
}
