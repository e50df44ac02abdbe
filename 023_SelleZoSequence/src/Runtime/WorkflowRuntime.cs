using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Represents a workflow runtime instance.
	/// </summary>
	public sealed class WorkflowRuntime
	{
		#region Fields

		/// <summary>
		/// Cleared and set to null by Shutdown; a null host marks the runtime as shut down, so
		/// later Shutdown calls do nothing.
		/// </summary>
		WorkflowRuntimeHost host;
		/// <summary>
		/// Maps each started engine to the context it was started with. Entries are removed when a
		/// lifetime-managed engine raises Disposed, and all are cleared by Shutdown.
		/// </summary>
		Hashtable engines;
		object lockObject;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowRuntime"/> class.
		/// </summary>
		public WorkflowRuntime() : this(new SimpleWorkflowRuntimeHost())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowRuntime"/> class with the specified <paramref name="host"/>.
		/// </summary>
		/// <param name="host">The environment where the workflow runtime will run.</param>
		public WorkflowRuntime(WorkflowRuntimeHost host)
		{
			Guard.ArgumentNotNull("host", host);

			this.host = host;
			// The host is notified before the engine table and lock exist, so a host callback that
			// reaches back into this runtime would find them null.
			this.host.OnRuntimeAttached(this);

			this.engines = new Hashtable();
			this.lockObject = new object();
		}
		
		#endregion
		#region Properties

		/// <summary>
		/// Gets the current <see cref="IWorkflowEngine"/> instance in the current <see cref="WorkflowEngineContext"/> context, or <see langword="null"/> if there is no workflow engine in the current context.
		/// </summary>
		public static IWorkflowEngine Engine
		{
			get
			{
				// The context is per-scope and set by WorkflowEngineScope, so this returns null
				// outside a Run, Shutdown or caller-created scope.
				WorkflowEngineContext context = WorkflowEngineContext.Current;
				if (context != null)
					return context.Engine;

				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="WorkflowRuntimeHost"/> of the current runtime.
		/// </summary>
		public WorkflowRuntimeHost Host
		{
			get { return this.host; }
		}

		/// <summary>
		/// Gets the HTTP context of the current HTTP request, or <c><see langword="null"/></c> if the runtime is not hosted in ASP.NET.
		/// </summary>
		internal IHttpContext HttpContext
		{
			get
			{
				// Only an ASP.NET host supplies an HTTP application; every other host type yields
				// null here.
				if (this.host.IsAspNetApplicationHost)
				{
					IHttpApplication httpApplication = this.host.HttpApplication;
					if (httpApplication != null)
					{
						return httpApplication.Context;
					}
				}

				return null;
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Runs the workflow.
		/// </summary>
		/// <returns>An <see cref="IWorkflowEngine"/> instance to interface with the runtime.</returns>
		public IWorkflowEngine Run()
		{
			return Run(typeof(WorkflowEngine));
		}

		/// <summary>
		/// Runs the workflow with the specified workflow engine type.
		/// </summary>
		/// <param name="workflowEngineType">The type of <see cref="IWorkflowEngine"/> implementation.</param>
		/// <returns>An instance of the <see cref="IWorkflowEngine"/> implementation to interface with the runtime.</returns>
		/// <remarks>The behavior of the runtime depends highly on environment variables managed by the <see cref="WorkflowRuntimeHost"/>.</remarks>
		public IWorkflowEngine Run(Type workflowEngineType)
		{
			// A null type falls back to the default engine, so Run(null) behaves like Run().
			if (workflowEngineType == null)
			{
				workflowEngineType = typeof(WorkflowEngine);
			}

			WorkflowEngineSetup engineSetup = new WorkflowEngineSetup();
			engineSetup.EngineType = workflowEngineType;

			return Run(engineSetup);
		}

		/// <summary>
		/// Runs the workflow with the specified <see cref="WorkflowEngineSetup"/>.
		/// </summary>
		/// <param name="setup">A <see cref="WorkflowEngineSetup"/> instance with all instructions on how to setup the desired traget <see cref="IWorkflowEngine"/>.</param>
		/// <returns>An instance of the <see cref="IWorkflowEngine"/> implementation to interface with the runtime.</returns>
		/// <remarks>The behavior of the runtime depends highly on environment variables managed by the <see cref="WorkflowRuntimeHost"/>.</remarks>
		public IWorkflowEngine Run(WorkflowEngineSetup setup)
		{
			Guard.ArgumentNotNull("setup", setup);

			IWorkflowEngine engine = null;

			// Creation, start and registration happen under one lock, so Shutdown can never see an
			// engine that is half started.
			lock (this.lockObject)
			{
				engine = (IWorkflowEngine)Activator.CreateInstance(setup.EngineType);

				IWorkflowEngineConfiguration configuration = WorkflowEngineConfiguration.GetConfiguration(setup.ConfigurationFile, setup.ConfigurationName);
				WorkflowEngineContext context = new WorkflowEngineContext(engine, configuration, new WorkflowRuntimeContext(this));

				// The host sees OnEngineStarting before Start, and sees either OnEngineStartFailed
				// or OnEngineStarted afterwards, never both.
				this.host.OnEngineStarting(context);

				try
				{
					// Start runs inside a scope so that the static Engine property resolves to
					// this engine while it starts.
					using (new WorkflowEngineScope(context))
					{
						engine.Start();
					}
				}
				catch (Exception ex)
				{
					// A failed engine is reported and rethrown before it is added to the table, so
					// it is never tracked or shut down by this runtime.
					this.host.OnEngineStartFailed(ex);
					throw;
				}

				this.host.OnEngineStarted(context);

				// Hashtable.Add throws on a duplicate key, so the same engine instance cannot be
				// registered twice.
				this.engines.Add(engine, context);

				IWorkflowEngineLifeTimeManager engineLifeTimeManager = engine as IWorkflowEngineLifeTimeManager;
				if (engineLifeTimeManager != null)
				{
					// Only lifetime-managed engines unregister themselves on dispose; other
					// engines stay in the table until Shutdown.
					engineLifeTimeManager.Disposed += new EventHandler(OnWorkflowEngineDisposed);
				}
			}

			return engine;
		}

		/// <summary>
		/// Creates a <see cref="WorkflowEngineContext"/> instance for the specified <paramref name="engine"/>.
		/// </summary>
		/// <param name="engine">An <see cref="IWorkflowEngine"/> instance to crreate the context for.</param>
		/// <returns>A <see cref="WorkflowEngineContext"/> instance with information on the workflow engine.</returns>
		public WorkflowEngineContext CreateContext(IWorkflowEngine engine)
		{ 
			Guard.ArgumentNotNull("engine", engine);

			// Only engines started by this runtime have an entry; any other engine returns null
			// and causes a throw.
			WorkflowEngineContext engineContext = this.engines[engine] as WorkflowEngineContext;
			if (engineContext == null)
				throw ThrowUtil.WorkflowEngineDoesNotBelongToWorkflowRuntime();

			// A new context is built from the stored one, so the caller never receives the
			// instance kept in the table.
			return new WorkflowEngineContext(engineContext);
		}

		/// <summary>
		/// Shutdown the workflow runtime, waiting for asynchronous operations to finish until a timeout.
		/// </summary>
		public void Shutdown()
		{
			Shutdown(false);
		}

		/// <summary>
		/// Shutdown the <see cref="WorkflowRuntime"/>, waiting, or not, for asynchronous operations to finish.
		/// </summary>
		/// <param name="immediate"><see langword="true"/> to shutdown without waiting for asynchronous operations to finish.</param>
		/// <remarks>
		/// <para>The asynchronous operations may be waiting for an event such as a process activity marked as manual start or asynchronous child activity to complete;
		/// in this case, passing <see langword="true"/> to <paramref name="immediate"/> may put some workflow objects in inconsistent state;</para>
		/// <para>Asynchronous operations are managed by the <see cref="WorkflowRuntimeHost"/>.
		/// The <see cref="WorkflowRuntimeHost.ShutdownTimeout"/>, generally set from the runtime configuration file,
		/// specifies the maximum time to wait for those asynchronous operations to finish, when passing <see langword="false"/> to <paramref name="immediate"/>.</para>
		/// </remarks>
		public void Shutdown(bool immediate)
		{
			// A second Shutdown call, or one made after a previous shutdown, returns without doing
			// anything.
			if (this.host == null)
				return;

			lock (this.lockObject)
			{
				this.host.OnRuntimeDetaching(this);

				// One timeout budget covers all engines together; immediate shutdown starts at
				// zero, so Stop is skipped and engines are only disposed.
				TimeoutHelper shutdownTimeoutHelper = new TimeoutHelper(immediate ? TimeSpan.Zero : ConfigUtil.GetHost().ShutdownTimeout);

				// The values are copied first because Dispose raises Disposed, and that handler
				// removes entries from the table being enumerated.
				List<WorkflowEngineContext> contexts = new List<WorkflowEngineContext>();
				foreach (WorkflowEngineContext context in this.engines.Values)
				{
					contexts.Add(context);
				}

				foreach (WorkflowEngineContext context in contexts)
				{
					using (new WorkflowEngineScope(context))
					{
						IWorkflowEngine workflowEngine = context.Engine;

						IWorkflowEngineLifeTimeManager workflowEngineLifeTimeManager = workflowEngine as IWorkflowEngineLifeTimeManager;
						if (workflowEngineLifeTimeManager != null)
						{
							TimeSpan remainingTimeout = shutdownTimeoutHelper.RemainingTimeout;
							// Once the shared budget is used up, the remaining engines are
							// disposed without a graceful Stop.
							if (remainingTimeout > TimeSpan.Zero)
								workflowEngineLifeTimeManager.Stop(remainingTimeout);
						}

						workflowEngine.Dispose();
					}
				}
				contexts = null;

				this.engines.Clear();
				// The host field is cleared before OnRuntimeDetached, so from then on the runtime
				// reports no host and a re-entrant Shutdown returns early.
				WorkflowRuntimeHost runtimeHost = this.host;
				this.host = null;
				runtimeHost.OnRuntimeDetached(this);
			}
		}

		#endregion
		#region Event handlers

		/// <summary>
		/// The lock is re-entrant on the same thread, so this handler does not deadlock when it is
		/// raised by Dispose inside Shutdown.
		/// </summary>
		void OnWorkflowEngineDisposed(object sender, EventArgs e)
		{
			lock (this.lockObject)
			{
				this.engines.Remove(sender as IWorkflowEngine);
			}
		}

		#endregion
	}


	/// <summary>
	/// Represents a context that provides runtime-information, such as <see cref="HttpContext"/>, to the runtime service.
	/// </summary>
	public sealed class WorkflowRuntimeContext
	{
		/// <summary>
		/// Host and HttpContext are read from the runtime live, so after Shutdown the Host property
		/// is null.
		/// </summary>
		readonly WorkflowRuntime runtime;

		internal WorkflowRuntimeContext(WorkflowRuntime runtime)
		{
			this.runtime = runtime;
		}

		/// <summary>
		/// Gets the <see cref="WorkflowRuntimeHost"/>, if any, or <c>null</c>.
		/// </summary>
		public WorkflowRuntimeHost Host
		{
			get { return this.runtime.Host; }
		}

		/// <summary>
		/// Gets the HTTP context of the runtime host, or <c>null</c>.
		/// </summary>
		public IHttpContext HttpContext
		{
			get { return this.runtime.HttpContext; }
		}
	}
}
