/*
 * Picks out of a dialog's query string the object the dialog works on, and produces the query
 * fragment that names that object again. GetComponentResolutionService asks each factory in turn.
 * The first factory whose key parses to a positive id builds the resolution service. Its
 * GetComponent later fetches the instance through the IWorkflowExecutionService of the provider it
 * is given.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// Finds what a dialog's query string names: an activity instance ("activityInstanceId"), or
	/// else a workflow instance ("workflowInstanceId").
	/// </summary>
	public static class ComponentResolutionService
	{
		/// <summary>
		/// Order matters here. The activity factory is tried first, so a query that names both an
		/// activity and a workflow instance resolves to the activity.
		/// </summary>
		private static readonly IComponentResolutionServiceFactory[] factories =
		{
			new ActivityInstanceResolutionService.Factory(),
			new WorkflowInstanceResolutionService.Factory()
		};

		/// <summary>
		/// Throws when the query names neither.
		/// </summary>
		public static IComponentResolutionService GetComponentResolutionService(NameValueCollection query)
		{
			foreach (IComponentResolutionServiceFactory factory in factories)
			{
				IComponentResolutionService service;
				if (factory.TryCreate(query, out service))
					return service;
			}

			throw new ArgumentException("The query names no activity or workflow instance.", "query");
		}

		/// <summary>
		/// A missing or non-integer value leaves value at 0, and the factories treat 0 as absent.
		/// For example, "abc" or an absent key gives 0, while "42" gives 42.
		/// </summary>
		internal static long GetId(NameValueCollection query, string key)
		{
			long value;
			long.TryParse(query[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}
	}

	/// <summary>
	/// Resolves an activity instance through the engine's execution service; its query also
	/// names the workflow instance.
	/// </summary>
	public class ActivityInstanceResolutionService : IComponentResolutionService
	{
		private readonly long activityInstanceId;
		private readonly long workflowInstanceId;

		public ActivityInstanceResolutionService(long activityInstanceId, long workflowInstanceId)
		{
			this.activityInstanceId = activityInstanceId;
			this.workflowInstanceId = workflowInstanceId;
		}

		public string BaseQuery
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "activityInstanceId={0}&workflowInstanceId={1}", activityInstanceId, workflowInstanceId);
			}
		}

		public object GetComponent(IServiceProvider provider, object parent)
		{
			return provider.GetService<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
		}

		internal sealed class Factory : IComponentResolutionServiceFactory
		{
			public bool TryCreate(NameValueCollection query, out IComponentResolutionService service)
			{
				long id = ComponentResolutionService.GetId(query, "activityInstanceId");
				// The workflow id is taken as it is, without a check. When the query lacks it, the
				// id is 0 and BaseQuery then writes workflowInstanceId=0.
				service = id > 0 ? new ActivityInstanceResolutionService(id, ComponentResolutionService.GetId(query, "workflowInstanceId")) : null;
				return service != null;
			}
		}
	}

	/// <summary>
	/// Resolves a workflow instance through the engine's execution service.
	/// </summary>
	public class WorkflowInstanceResolutionService : IComponentResolutionService
	{
		private readonly long workflowInstanceId;

		public WorkflowInstanceResolutionService(long workflowInstanceId)
		{
			this.workflowInstanceId = workflowInstanceId;
		}

		public string BaseQuery
		{
			get { return "workflowInstanceId=" + workflowInstanceId.ToString(CultureInfo.InvariantCulture); }
		}

		public object GetComponent(IServiceProvider provider, object parent)
		{
			return provider.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
		}

		internal sealed class Factory : IComponentResolutionServiceFactory
		{
			public bool TryCreate(NameValueCollection query, out IComponentResolutionService service)
			{
				long id = ComponentResolutionService.GetId(query, "workflowInstanceId");
				// Zero and negative ids count as absent. A query that names no activity and only
				// such a workflow id makes GetComponentResolutionService throw.
				service = id > 0 ? new WorkflowInstanceResolutionService(id) : null;
				return service != null;
			}
		}
	}
}
