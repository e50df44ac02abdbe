using System;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Base class of the services listed in the engine's "services" configuration section. The
	/// engine creates each one, passes it the extra attributes of its configuration element, and
	/// calls it back when it starts, stops and is disposed.
	/// </summary>
	public abstract class WorkflowEngineService : IDisposable
	{
		IWorkflowEngine engine;

		protected WorkflowEngineService()
		{
		}

		/// <summary>
		/// Gets the engine this service belongs to.
		/// </summary>
		protected internal IWorkflowEngine Engine
		{
			get { return this.engine; }
		}

		internal void SetEngine(IWorkflowEngine engine)
		{
			this.engine = engine;
		}

		/// <summary>
		/// Gets the service of type <typeparamref name="T"/> from the engine.
		/// </summary>
		protected T GetService<T>()
		{
			return this.engine.GetService<T>();
		}

		/// <summary>
		/// Receives the extra attributes of the service's configuration element.
		/// </summary>
		protected internal virtual void Initialize(NameValueCollection config)
		{
		}

		protected internal virtual void OnStarted()
		{
		}

		protected internal virtual void OnStopping()
		{
		}

		protected internal virtual void OnStopped()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
