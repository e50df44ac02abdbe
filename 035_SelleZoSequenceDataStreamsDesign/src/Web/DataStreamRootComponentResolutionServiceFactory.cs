/*
 * Creates a DataStreamRootComponentResolutionService for requests whose query carries a parseable
 * dataStreamId, and registers one factory instance with RootComponentResolutionService.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Specialized;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	public sealed class DataStreamRootComponentResolutionServiceFactory : IRootComponentResolutionServiceFactory
	{
		private static int initialized;

		#region Constructor

		private DataStreamRootComponentResolutionServiceFactory()
		{
		}
		#endregion

		public bool TryCreate(IComponentDesignerHost host, NameValueCollection query, out IRootComponentResolutionService service)
		{
			//Get the dataStreamId querystring
			Guid dataStreamId = Guid.Empty;

			// A missing or unparseable value makes TryCreate return false with a null service.
			if (GuidUtil.TryParse(query["dataStreamId"], out dataStreamId))
			{
				service = new DataStreamRootComponentResolutionService(dataStreamId);
				return true;
			}
			else
			{
				service = null;
				return false;
			}
		}

		internal static void Register()
		{
			// Exchange sets the flag to 1 and returns the old value, so only the first Register
			// call in the process registers. The flag is never reset, so later calls, including
			// those after a service restart, do nothing.
			if (Interlocked.Exchange(ref initialized, 1) == 0)
			{
				RootComponentResolutionService.RegisterResolutionServiceFactory(new DataStreamRootComponentResolutionServiceFactory());
			}
		}
	}
}
