/*
 * Registers command types and maps each executing command to a handler factory according to its
 * handler context mode. Registration checks that the type derives from Command and carries a
 * JobHandlerAttribute. The attribute's type name must resolve to a type with a parameterless
 * constructor that implements IJobHandlerFactory or IJobHandler. At run time GetFactory takes the
 * mode from the command, or from the attribute when the command says Default. It then returns
 * either a new factory per call, a factory cached per command instance in the job's shared data,
 * or a factory cached per command type for the whole host. Each cached factory is a
 * SharedJobHandlerFactory wrapper that creates its handler once and keeps it until it is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs
{
    public sealed class JobHandlerFactories : IDisposable
    {
        /// <summary>
        /// Host-wide cache for Single mode, keyed by command type. It lives as long as the owning
        /// JobHandlerFactories, and its Dispose disposes every shared handler it holds.
        /// </summary>
        private sealed class JobHandlerByHandlerIdCache : IDisposable
        {
            private IDictionary<Type, SharedJobHandlerFactory> cache
                = new ConcurrentDictionary<Type, SharedJobHandlerFactory>();

            internal JobHandlerByHandlerIdCache()
            {
            }

            internal IJobHandlerFactory GetFactory(JobExecutionContext executionContext)
            {
                Type commandType = executionContext.Command.GetType();
                SharedJobHandlerFactory factory = null;
                // Unlocked read first, which the concurrent dictionary allows while another thread
                // adds; locked re-check second, so the factory is created at most once per type.
                if (!cache.TryGetValue(commandType, out factory))
                {
                    lock (this)
                    {
                        if (!cache.TryGetValue(commandType, out factory))
                        {
                            // The inner factory comes from the per-call path, so it follows this
                            // type's attribute. The wrapper then makes every later call for the
                            // same type share one handler.
                            factory = new SharedJobHandlerFactory(executionContext.HostContext.HandlerFactories.GetHandlerFactoryPerCall(executionContext));
                            cache.Add(commandType, factory);
                        }
                    }
                }
                return factory;
            }
            public void Dispose()
            {
                foreach (SharedJobHandlerFactory factory in cache.Values)
                {
                    factory.Dispose();
                }
            }
        }
        /// <summary>
        /// Cache for PerCommand mode, stored in a job's SharedData and keyed by command instance.
        /// Commands that compare equal therefore share one handler within that job.
        /// </summary>
        private sealed class JobHandlerByCommandCache : IDisposable
        {
            private readonly JobHandlerFactories factories;
            private Dictionary<Command, SharedJobHandlerFactory> cache
                = new Dictionary<Command, SharedJobHandlerFactory>();

            internal JobHandlerByCommandCache(JobHandlerFactories factories)
            {
                this.factories = factories;
            }

            internal IJobHandlerFactory GetFactory(JobExecutionContext executionContext)
            {
                SharedJobHandlerFactory factory = null;
                // A plain Dictionary is used here, so every lookup and insert happens inside the
                // lock.
                lock (this)
                {
                    if (!cache.TryGetValue(executionContext.Command, out factory))
                    {
                        factory = new SharedJobHandlerFactory(factories.GetHandlerFactoryPerCall(executionContext));
                        cache.Add(executionContext.Command, factory);
                    }
                }
                return factory;
            }
            void IDisposable.Dispose()
            {
                foreach (SharedJobHandlerFactory factory in cache.Values)
                {
                    factory.Dispose();
                }
            }
        }
        /// <summary>
        /// Wraps another factory so that all callers share a single handler. That handler is
        /// created on first request and disposed only when the wrapper itself is disposed.
        /// </summary>
        private sealed class SharedJobHandlerFactory : IJobHandlerFactory, IDisposable
        {
            private IJobHandlerFactory innerFactory;
            private IJobHandler handler;

            internal SharedJobHandlerFactory(IJobHandlerFactory innerFactory)
            {
                this.innerFactory = innerFactory;
            }
            public IJobHandler GetHandler(JobExecutionContext executionContext)
            {
                if (handler == null)
                {
                    // Double-checked creation: the handler is built once, from the first caller's
                    // context, and every later context gets that same instance.
                    lock (this)
                    {
                        if (handler == null)
                        {
                            handler = innerFactory.GetHandler(executionContext);
                        }
                    }
                }
                return handler;
            }

            /// <summary>
            /// Release is ignored because the handler is shared and must outlive each call; it is
            /// freed in Dispose instead.
            /// </summary>
            public void ReleaseHandler(IJobHandler handler)
            {
                // do nothing
            }

            public void Dispose()
            {
                // If no handler was ever created, or the handler is not IDisposable, the cast
                // yields null and nothing is disposed.
                IDisposable disposable = this.handler as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        /// <summary>
        /// Per-call factory that builds a new handler through the parameterless constructor on
        /// every request and disposes it on release if it is IDisposable.
        /// </summary>
        private sealed class JobHandlerFactory : IJobHandlerFactory
        {
            private Type handlerType;

            public JobHandlerFactory(Type handlerType)
            {
                this.handlerType = handlerType;
            }

            public IJobHandler GetHandler(JobExecutionContext executionContext)
            {
                return (IJobHandler)Activator.CreateInstance(this.handlerType);
            }

            public void ReleaseHandler(IJobHandler handler)
            {
                IDisposable disposable = handler as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Backs Single mode for all jobs of this host; it is disposed together with this object.
        /// </summary>
        private JobHandlerByHandlerIdCache sharedFactoryCache = new JobHandlerByHandlerIdCache();
        private object lockObject = new object();
        /// <summary>
        /// Writes to this list happen under lockObject; GetFactory reads it with Contains.
        /// </summary>
        private List<Type> registeredCommands = new List<Type>();

        internal JobHandlerFactories()
        {
        }

        public ReadOnlyCollection<Type> RegisteredCommands
        {
            // The wrapper is a view over the live list, not a copy, so later registrations show
            // through it.
            get { return new ReadOnlyCollection<Type>(registeredCommands); }
        }
        public void RegisterCommand(Type commandType)
        {
            Guard.ArgumentNotNull("commandType", commandType);

            lock (lockObject)
            {
                // A type that is already registered is skipped, so it is neither verified again
                // nor added twice.
                if (!registeredCommands.Contains(commandType))
                {
                    VerifyCommand(commandType);
                    registeredCommands.Add(commandType);
                }
            }
        }

        /// <summary>
        /// Throws on the first failed check, in order: the type must be a Command subclass, it must
        /// carry the attribute, the attribute's type name must resolve, the resolved type must have
        /// a parameterless constructor, and it must implement a handler or factory interface.
        /// </summary>
        private static void VerifyCommand(Type commandType)
        {
            if (!commandType.IsSubclassOf(typeof(Command)))
            {
                throw ThrowUtil.JobHandlerFactoriesCommandTypeIsNotSupported(commandType);
            }
            JobHandlerAttribute ctx = GetJobHandlerAttribute(commandType);
            if (ctx == null)
            {
                throw ThrowUtil.JobHandlerFactoriesJobHandlerAttributeMustBeDeclaredOnCommand(commandType);
            }
            // Type.GetType with a plain name only finds types in the calling assembly or mscorlib;
            // other types need an assembly-qualified name.
            Type handlerType = Type.GetType(ctx.HandlerType);
            if (handlerType == null)
            {
                throw ThrowUtil.JobHandlerFactoriesJobHandlerTypeCannotBeResolved(commandType, ctx.HandlerType);
            }
            if (handlerType.GetConstructor(Type.EmptyTypes) == null)
            {
                throw ThrowUtil.JobHandlerFactoriesJobHandlerHasNoApplicableConstructor(handlerType);
            }
            if (!typeof(IJobHandlerFactory).IsAssignableFrom(handlerType)
                && !typeof(IJobHandler).IsAssignableFrom(handlerType))
            {
                throw ThrowUtil.JobHandlerFactoriesJobHandlerTypeIsNotSupported(handlerType);
            }
        }
        public void UnregisterCommand(Type commandType)
        {
            lock (lockObject)
            {
                // Removing a type that was never registered is a no-op, because List.Remove just
                // returns false.
                registeredCommands.Remove(commandType);
            }
        }
        public void Dispose()
        {
            sharedFactoryCache.Dispose();
        }
        internal IJobHandlerFactory GetFactory(JobExecutionContext executionContext)
        {
            Type commandType = executionContext.Command.GetType();
            // A command type that was never registered, or was unregistered since, fails here
            // before any handler is created.
            if (!registeredCommands.Contains(commandType))
            {
                throw ThrowUtil.CommandNotRegistered(commandType);
            }
            JobHandlerAttribute jobHandlerAttribute = GetJobHandlerAttribute(executionContext.Command);

            JobHandlerContextMode handlerContextMode = executionContext.Command.HandlerContextMode;
            // Default on the command defers to the attribute. For example, a command set to
            // Default whose attribute says PerCommand goes to the per-command cache.
            if (handlerContextMode == JobHandlerContextMode.Default)
            {
                handlerContextMode = jobHandlerAttribute.HandlerContextMode;
            }

            switch (handlerContextMode)
            {
                case JobHandlerContextMode.PerCommand:
                    return GetHandlerFactoryPerCommand(executionContext);
                case JobHandlerContextMode.Single:
                    return GetHandlerFactorySingleton(executionContext);
                // Any other mode, including Default left on both the command and the attribute,
                // gets a fresh factory per call.
                default:
                    return GetHandlerFactoryPerCall(executionContext);
            }
        }
        private IJobHandlerFactory GetHandlerFactoryPerCall(JobExecutionContext executionContext)
        {
            Type jobHandlerType = Type.GetType(GetJobHandlerAttribute(executionContext.Command.GetType()).HandlerType);
            // A type that is not an IJobHandler must be an IJobHandlerFactory and is created
            // directly. A type that implements both interfaces is treated as a handler.
            if (!typeof(IJobHandler).IsAssignableFrom(jobHandlerType))
            {
                return (IJobHandlerFactory)Activator.CreateInstance(jobHandlerType);
            }
            else
            {
                return new JobHandlerFactory(jobHandlerType);
            }
        }
        private IJobHandlerFactory GetHandlerFactoryPerCommand(JobExecutionContext executionContext)
        {
            // The cache object is stored in SharedData under its own Type as key. The unlocked
            // read is re-checked under SyncRoot, so only one cache is created per shared-data
            // dictionary.
            JobHandlerByCommandCache factory = (JobHandlerByCommandCache)executionContext.SharedData[typeof(JobHandlerByCommandCache)];
            if (factory == null)
            {
                lock (executionContext.SharedData.SyncRoot)
                {
                    factory = (JobHandlerByCommandCache)executionContext.SharedData[typeof(JobHandlerByCommandCache)];
                    if (factory == null)
                    {
                        factory = new JobHandlerByCommandCache(this);
                        executionContext.SharedData[typeof(JobHandlerByCommandCache)] = factory;
                    }
                }
            }
            return factory.GetFactory(executionContext);
        }
        private IJobHandlerFactory GetHandlerFactorySingleton(JobExecutionContext executionContext)
        {
            return sharedFactoryCache.GetFactory(executionContext);
        }
        private static JobHandlerAttribute GetJobHandlerAttribute(Command command)
        {
            return GetJobHandlerAttribute(command.GetType());
        }
        private static JobHandlerAttribute GetJobHandlerAttribute(Type commandType)
        {
            // Inherit is true, so an attribute declared on a base command class also applies to
            // derived commands.
            return commandType.GetCustomAttribute<JobHandlerAttribute>(true);
        }
    }
}
