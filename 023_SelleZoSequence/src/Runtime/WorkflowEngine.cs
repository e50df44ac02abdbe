using System;
using System.Collections.Generic;
using SelleZo.Sequence.Configuration;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The default <see cref="IWorkflowEngine"/> that <see cref="WorkflowRuntime.Run()"/> creates.
	/// On its first start it loads the services listed in the "services" section and the data
	/// providers of the "persistence" section of its configuration; it hands out those services,
	/// the persistence service, itself (also as its <see cref="IWorkflowEngineLifeTimeManager"/>) and
	/// the resource managers (<see cref="IResourceManagerProvider"/>).
	/// </summary>
	public class WorkflowEngine : IWorkflowEngine, IWorkflowEngineLifeTimeManager
	{
		readonly object syncRoot;
		readonly WorkflowEngineLifeTimeManagerHelper lifeTime;
		List<WorkflowEngineService> services;
		WorkflowPersistenceService persistenceService;
		readonly IResourceManagerProvider resourceManagerProvider = new SelleZo.Sequence.Resources.ResXResourceManagerProvider();
		bool isStarted;
		bool disposed;

		public WorkflowEngine()
		{
			this.syncRoot = new object();
			this.lifeTime = new WorkflowEngineLifeTimeManagerHelper(this.syncRoot);
		}

		public bool IsStarted
		{
			get { return this.isStarted; }
		}

		public WorkflowEngineLifetimeState State
		{
			get { return this.lifeTime.State; }
		}

		public event EventHandler Started;
		public event EventHandler Stopped;
		public event EventHandler Disposed;

		public void Start()
		{
			lock (this.syncRoot)
			{
				if (this.isStarted)
					throw new InvalidOperationException("Already started operation.");

				if (this.services == null)
					LoadServices(GetConfiguration());

				this.lifeTime.Start();
				// Services may ask for other services with GetServiceWithCheck while they start,
				// which needs the engine marked as started.
				this.isStarted = true;

				try
				{
					foreach (WorkflowEngineService service in this.services)
						service.OnStarted();
				}
				catch
				{
					this.isStarted = false;
					throw;
				}
			}

			OnEvent(this.Started);
		}

		public void Stop()
		{
			lock (this.syncRoot)
			{
				if (!this.isStarted)
					throw new InvalidOperationException("Not started operation.");

				foreach (WorkflowEngineService service in this.services)
					service.OnStopping();

				this.isStarted = false;

				for (int i = this.services.Count - 1; i >= 0; i--)
					this.services[i].OnStopped();
			}

			OnEvent(this.Stopped);
		}

		/// <summary>
		/// Waits up to <paramref name="timeout"/> for the busy count to drop to zero, then stops
		/// the engine; when the wait expires the engine keeps running.
		/// </summary>
		public void Stop(TimeSpan timeout)
		{
			if (this.lifeTime.Stop(timeout) == WorkflowEngineLifeTimeManagerWaitResult.Expired)
				return;

			if (this.isStarted)
				Stop();
		}

		public void IncrementBusyCount()
		{
			this.lifeTime.IncrementBusyCount();
		}

		public void DecrementBusyCount()
		{
			this.lifeTime.DecrementBusyCount();
		}

		public object GetService(Type serviceType)
		{
			if (serviceType.IsInstanceOfType(this))
				return this;

			if (this.persistenceService != null && serviceType.IsInstanceOfType(this.persistenceService))
				return this.persistenceService;

			List<WorkflowEngineService> loaded = this.services;
			if (loaded != null)
			{
				foreach (WorkflowEngineService service in loaded)
				{
					if (serviceType.IsInstanceOfType(service))
						return service;
				}
			}

			// The ResX files of the "sequence.engine/resources" section, unless a listed service serves them.
			if (serviceType == typeof(IResourceManagerProvider))
				return this.resourceManagerProvider;

			return null;
		}

		public T GetService<T>()
		{
			return (T)GetService(typeof(T));
		}

		public void Dispose()
		{
			if (this.disposed)
				return;

			if (this.isStarted)
				Stop();

			this.lifeTime.Dispose();

			lock (this.syncRoot)
			{
				this.disposed = true;

				if (this.services != null)
				{
					for (int i = this.services.Count - 1; i >= 0; i--)
						this.services[i].Dispose();
				}

				if (this.persistenceService != null)
					this.persistenceService.Dispose();
			}

			OnEvent(this.Disposed);
		}

		/// <summary>
		/// The configuration of the context this engine was started in; an engine started outside
		/// a runtime reads the application's "sequence.engine" configuration.
		/// </summary>
		IWorkflowEngineConfiguration GetConfiguration()
		{
			WorkflowEngineContext context = WorkflowEngineContext.Current;
			if (context != null && context.Engine == this && context.Configuration != null)
				return context.Configuration;

			return WorkflowEngineConfiguration.GetConfiguration();
		}

		void LoadServices(IWorkflowEngineConfiguration configuration)
		{
			WorkflowEnginePersistenceConfigurationSection persistence = configuration.GetSection("persistence") as WorkflowEnginePersistenceConfigurationSection;
			if (persistence != null)
				this.persistenceService = new WorkflowPersistenceService(persistence);

			List<WorkflowEngineService> list = new List<WorkflowEngineService>();
			WorkflowEngineServiceConfigurationSection section = configuration.GetSection("services") as WorkflowEngineServiceConfigurationSection;
			if (section != null)
			{
				foreach (WorkflowEngineServiceConfigurationElement element in section.Services)
				{
					Type type = Type.GetType(element.Type, true);
					WorkflowEngineService service = (WorkflowEngineService)Activator.CreateInstance(type, true);
					service.SetEngine(this);
					service.Initialize(element.Parameters);
					list.Add(service);
				}
			}

			this.services = list;
		}

		void OnEvent(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
