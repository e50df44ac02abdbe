/*
 * An engine service that, once started, gives the design-time web layer the data stream
 * configuration, definitions, packages and per-user designer sessions. OnStarted resolves the
 * package provider and configuration from the data stream runtime, creates the session cache and
 * registers the root component resolution factory. OnStopped clears the cache, which disposes the
 * cached sessions, and drops the references. The interface members delegate to those fields, so
 * they depend on the service having started.
 */
using SelleZo.Sequence.DataStreams.Design.Web;
using SelleZo.Sequence.DataStreams.Packaging;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Design
{
	public sealed class DataStreamDesigntimeService : WorkflowEngineService, IDataStreamDesigntimeService
	{
		private IDataStreamPackageProvider packageProvider;
		private IDataStreamDesignerSessionCache cache;
		private DataStreamConfiguration config;
		private bool started;
		
		protected override void OnStarted()
		{
			base.OnStarted();

			this.Initialize();

			cache = new DataStreamDesignerSessionCache();

			SelleZo.Sequence.DataStreams.Design.Web.DataStreamRootComponentResolutionServiceFactory.Register();

			started = true;
		}

		protected override void OnStopped()
		{
			base.OnStopped();

			// The started flag keeps a stop that had no successful start from touching a cache
			// that was never created.
			if(started)
			{
				packageProvider = null;
				this.cache.Clear();
				this.cache = null;
			}

			started = false;
		}

		private void Initialize()
		{
			var dataStreamConfig = Engine.GetService<IDataStreamRuntime>();
			packageProvider = dataStreamConfig.Configuration.Services.GetService<IDataStreamPackageProvider>();
			config = dataStreamConfig.Configuration;
		}

		private DataStream GetDataStream(Guid dataStreamId)
		{		
			var service = Engine.GetService<IDataStreamDefinitionService>();
			return service.GetDataStream(dataStreamId);		
		}

		#region IDataStreamDesigntimeService Members

		IDataStreamConfiguration IDataStreamDesigntimeService.Configuration
		{
			get { return this.config; }
		}

		DataStream IDataStreamDesigntimeService.GetDataStream(Guid dataStreamId)
		{
			return this.GetDataStream(dataStreamId);
		}

		DataStreamPackage IDataStreamDesigntimeService.GetDataStreamPackage(Guid dataStreamId)
		{
			return this.packageProvider.GetDataStreamPackage(dataStreamId);
		}

		IDataStreamDesignerSession IDataStreamDesigntimeService.GetOrCreateDesignerSession(Func<string> sessionKey, Guid dataStreamId)
		{
			// The key delegate is evaluated on every call. The factory lambda runs only when no
			// session exists yet for that key and user; it loads the definition by id and hands
			// the engine to the session as its service provider.
			return cache.GetOrCreateDesignerSession(
				sessionKey(),
				() => new DataStreamDesignerSession(this.GetDataStream(dataStreamId), this.Engine)
			);			
		}

		IDataStreamDesignerSession IDataStreamDesigntimeService.GetDesignerSession(string sessionKey)
		{			
			return cache.GetDesignerSession(sessionKey);
		}

		void IDataStreamDesigntimeService.RemoveDesignerSession(string sessionKey)
		{	
			this.cache.RemoveDesignerSession(sessionKey);
		}

		#endregion
	}
}
