/*
 * Script-callable web service that reports one job's status from a named job host to design-time
 * pages. The constructor refuses any caller who is not an authenticated administrator or
 * developer, so no method runs without that check. GetJob gets a client for the named host from
 * the design-time host management service, reads the job, and copies it into a flat JobDataProxy
 * that also carries preformatted strings. Failures do not propagate; they come back as a proxy
 * flagged IsError.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Script.Services;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Jobs.Design.Services;
using PJMMS = SelleZo.Sequence.Jobs.Management;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Represents the entire security enhanced Job Management service.
	/// </summary>
	[WebService(Namespace = "http://schemas.sellezo.com/sequence/jobs/2014/12/design")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	[ScriptService]
	public class JobManagementServiceProxy : WebService
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public JobManagementServiceProxy()
		{
			// When the check fails, this throws UnauthorizedAccessException, so no instance exists
			// for an unauthorized caller.
			EnsurePermissions();
		}

		#endregion

		#region Methods.

		/// <summary>
		/// Gets the specified job's data.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public JobDataProxy GetJob(string host, Guid jobId)
		{
			JobDataProxy jobData = null;
			PJMMS.JobManagementServiceClient client = null;

			try
			{
				client = WorkflowRuntime.Engine.GetServiceWithCheck<IDesigntimeJobHostManagementService>()
					.CreateJobManagementServiceByName(host);

				PJMMS.JobData jobDataFromClient = client.GetJob(jobId);

				jobData = new JobDataProxy();

				if (jobDataFromClient != null)
				{
					jobData.Id = jobDataFromClient.Id;
					jobData.Name = jobDataFromClient.Name;
					jobData.IsActive = jobDataFromClient.IsActive;
					jobData.LastRunTime = jobDataFromClient.LastRunTime;
					// Each time value is sent both raw and as text formatted on the server by
					// ToString.
					jobData.LastRunTimeString = jobDataFromClient.LastRunTime.ToString();
					jobData.LastRunDuration = jobDataFromClient.LastRunDuration;
					jobData.LastRunDurationString = jobDataFromClient.LastRunDuration.ToString();
					jobData.LastRunResult = jobDataFromClient.LastRunResult.ToString();
					jobData.LastRunError = jobDataFromClient.LastRunError;
					jobData.NextRunTime = jobDataFromClient.NextRunTime;
					jobData.NextRunTimeString = jobDataFromClient.NextRunTime.ToString();
					jobData.State = jobDataFromClient.State.ToString();

					if (jobDataFromClient.ProgressStatus != null)
					{
						jobData.ProgressPercentComplete = jobDataFromClient.ProgressStatus.PercentComplete;
						jobData.ProgressStatus = jobDataFromClient.ProgressStatus.Status;
					}
					else
					{
						// -1 is used as the percentage when the job reports no progress status; in
						// that case ProgressStatus stays null.
						jobData.ProgressPercentComplete = -1;
					}
				}
				else
				{
					// A missing job is reported in-band, not as an exception: state Unknown, a
					// not-found message in ProgressStatus, and IsError set.
					jobData.State = PJMMS.JobStateData.Unknown.ToString();
					jobData.ProgressStatus = DesignRs.JobManagementServiceProxyJobNotFound;
					jobData.IsError = true;
				}

				// Close is called only on success. The catch block calls Abort instead, and that
				// also covers an exception thrown by Close.
				client.Close();
			}
			catch (Exception ex)
			{
				if (client != null)
				{
					client.Abort();
				}

				if (DiagnosticUtility.Designtime.ShouldTraceError)
				{
					DiagnosticUtility.Designtime.TraceErrorData(ex);
				}

				// Any partly filled proxy is replaced, so the caller receives only state Unknown,
				// the exception message and IsError.
				jobData = new JobDataProxy
				{
					State = PJMMS.JobStateData.Unknown.ToString(),
					ProgressStatus = ex.Message,
					IsError = true
				};
			}

			return jobData;
		}

		private void EnsurePermissions()
		{
			AuthenticatedUser user = SecurityManager.CurrentAuthenticatedUser;

			if (user == null || (!user.IsAdministrator && !user.IsDeveloper))
			{
				throw new UnauthorizedAccessException();
			}
		}

		#endregion
	}

	/// <summary>
	/// Flat data object returned by GetJob. ProgressPercentComplete is -1 when no progress was
	/// reported, and IsError marks both missing jobs and failed calls.
	/// </summary>
	public class JobDataProxy
	{
		public string Name { get; set; }

		public Guid Id { get; set; }

		public bool IsActive { get; set; }

		public DateTime? LastRunTime { get; set; }

		public string LastRunTimeString { get; set; }

		public string LastRunResult { get; set; }

		public TimeSpan? LastRunDuration { get; set; }

		public string LastRunDurationString { get; set; }

		public string LastRunError { get; set; }

		public DateTime? NextRunTime { get; set; }

		public string NextRunTimeString { get; set; }

		public string State { get; set; }

		public int ProgressPercentComplete { get; set; }

		public string ProgressStatus { get; set; }

		public bool IsError { get; set; }
	}
}
