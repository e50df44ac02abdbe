/*
 * Holds the engine, its configuration and its runtime context as one immutable bundle, and
 * resolves which bundle is current. Lookup prefers a value stored in WorkflowRuntimeCallContext
 * under CallContextKey, then a per-thread field, then a process-wide singleton;
 * WorkflowEngineScope sets and restores the current value in nested order.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Hosting;

namespace SelleZo.Sequence.Runtime
{
	public sealed class WorkflowEngineContext
	{
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Sq", Justification = "Sq refers to the product vendor")]
        const string CallContextKey = "__sq.WorkflowEngineContext";

        /// <summary>
        /// ThreadStatic gives each thread its own copy, starting as null; it is read or written
        /// only when the call context refuses to return or store a value.
        /// </summary>
        [ThreadStatic]
        static WorkflowEngineContext currentContext;

        /// <summary>
        /// Copies the three references of another context; a null argument throws
        /// NullReferenceException on the first field read.
        /// </summary>
        public WorkflowEngineContext(WorkflowEngineContext context)
		{
            this.engine = context.engine;
            this.configuration   = context.configuration;
            this.runtimeContext  = context.runtimeContext;
		}

        internal WorkflowEngineContext(IWorkflowEngine engine, IWorkflowEngineConfiguration configuration, WorkflowRuntimeContext runtimeContext)
        {
            this.engine = engine;
            this.configuration   = configuration;
            this.runtimeContext  = runtimeContext;
        }

        public IWorkflowEngine Engine
        {
            get { return this.engine; }
        }

        public IWorkflowEngineConfiguration Configuration
		{
			get { return this.configuration; }
		}

		public WorkflowRuntimeContext RuntimeContext
		{
			get { return this.runtimeContext; }
		}

		/// <summary>
		/// Falls back to SingletonContext when neither the call context nor the thread field holds
		/// a value, so it is still null if no singleton was set.
		/// </summary>
		public static WorkflowEngineContext Current
		{
			get
			{
				WorkflowEngineContext context = InternalContext;

				if (context == null)
				{
                    context = WorkflowEngineContext.singletonContext;  
				}

				return context;
			}

			set
			{
                InternalContext = value;
			}
		}

		internal static WorkflowEngineContext InternalContext
		{
			get
			{
                WorkflowEngineContext context;

				if (!WorkflowRuntimeCallContext.TryGetData(CallContextKey, out context))
				{
					context = WorkflowEngineContext.currentContext;
				}

				return context;
			}

			set
			{
				if (!WorkflowRuntimeCallContext.TrySetData(CallContextKey, value))
				{
					WorkflowEngineContext.currentContext = value;
				}
			}
		}

		internal static WorkflowEngineContext SingletonContext
		{
			get { return singletonContext; }
			set { singletonContext = value; }
		}

        readonly IWorkflowEngine engine;
        readonly IWorkflowEngineConfiguration configuration;
        readonly WorkflowRuntimeContext runtimeContext;
        static WorkflowEngineContext singletonContext;
    }
}
