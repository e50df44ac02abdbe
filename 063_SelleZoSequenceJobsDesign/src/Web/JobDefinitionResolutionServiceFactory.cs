/*
 * Chooses how a job definition designer finds its root job definition from the page query string.
 * A jobId is preferred over a jobName, and when neither gives a value the factory declines and
 * returns false.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Specialized;
using System.Security.Permissions;

namespace SelleZo.Sequence.Jobs.Design.Web
{
	/// <summary>
	/// Represents a factory to create a new instance of the <see cref="JobDefinitionResolutionService"/> type.
	/// </summary>
	public sealed class JobDefinitionResolutionServiceFactory : IRootComponentResolutionServiceFactory
	{
		internal JobDefinitionResolutionServiceFactory()
		{

		}

		/// <summary>
		/// Tries to create a new instance of the <see cref="JobDefinitionResolutionService"/> type.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="query"></param>
		/// <param name="service"></param>
		/// <returns></returns>
		public bool TryCreate(IComponentDesignerHost host, NameValueCollection query, out IRootComponentResolutionService service)
		{
			service = null;

			Guid jobId;
			GuidUtil.TryParse(query["jobId"], out jobId);

			// Only a non-empty Guid selects lookup by id; otherwise the jobName key is tried.
			if (jobId != Guid.Empty)
			{
				service = new JobDefinitionResolutionService(jobId);
				return true;
			}

			string jobName = query["jobName"];

			if (!string.IsNullOrEmpty(jobName))
			{
				service = new JobDefinitionResolutionService(jobName);
				return true;
			}

			return false;
		}
	}
}
