/*
 * Resolves the root component of a designer page from a data stream id. It installs the data
 * stream authorization rule on the host, then returns the data stream from the user's open
 * designer session when one exists, and otherwise the stored definition.
 */
using System;
using System.Web;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	internal sealed class DataStreamRootComponentResolutionService : IRootComponentResolutionService, IComponentResolutionService
	{
		private Guid dataStreamId = Guid.Empty;

		internal DataStreamRootComponentResolutionService(Guid dataStreamId)
		{
			this.dataStreamId = dataStreamId;
		}

		/// <summary>
		/// Through IComponentResolutionService the base query is always empty; the public BaseQuery
		/// below gives dataStreamId=&lt;guid&gt; when the id is not Guid.Empty.
		/// </summary>
		string IComponentResolutionService.BaseQuery
		{
			get	{ return string.Empty; }
		}

		public string BaseQuery
		{
			get
			{
				string query = string.Empty;

				if (dataStreamId != Guid.Empty)
				{
					query = "dataStreamId=" + dataStreamId;
				}

				return query;
			}
		}

		public object GetRootComponent(IComponentDesignerHost host)
		{
			host.ReplaceService(typeof(IComponentAuthorizationService), new DataStreamComponentAuthorizationService());

			var design = (IDataStreamDesigntimeService)host.GetService(typeof(IDataStreamDesigntimeService));
			
			if (dataStreamId != Guid.Empty)
			{
				// The session key is the id in N format, 32 hex digits with no hyphens, and the
				// cache adds the current user, so only that user's open session is found.
				var session = design.GetDesignerSession(dataStreamId.ToString("N"));

				if (session != null)
				{
					return session.DataStream;
				}

				return design.GetDataStream(dataStreamId);
			}

			// Guid.Empty yields no root component.
			return null;
		}

		object IComponentResolutionService.GetComponent(IComponentDesignerHost host, object parent)
		{
			return parent;
		}
	}
}
