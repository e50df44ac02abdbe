/*
 * Keeps a process-wide, ordered list of factories that turn a parsed query into a root resolution
 * service, and is the abstract base for such services. The built-in factories are added once by
 * the static constructor. Callers can append more, and lookup returns the first service a factory
 * agrees to create.
 */
using System.Collections.Generic;
using System.Web;
using System.Collections.Specialized;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web
{
    public abstract class RootComponentResolutionService : IRootComponentResolutionService
    {
        private static List<IRootComponentResolutionServiceFactory> builtinServiceFactories;
        private static object builtinServiceFactoriesLockObject;

        /// <summary>
        /// The order decides priority. The activity factory runs before the workflow factory, so a
        /// query carrying both workflowId and activityId resolves to the activity.
        /// </summary>
        static RootComponentResolutionService()
        {
            builtinServiceFactoriesLockObject = new object();
            builtinServiceFactories = new List<IRootComponentResolutionServiceFactory>();
            builtinServiceFactories.Add(new WorkflowSpaceResolutionServiceFactory());
            builtinServiceFactories.Add(new ActivityResolutionServiceFactory());
            builtinServiceFactories.Add(new WorkflowResolutionServiceFactory());
            builtinServiceFactories.Add(new SolutionResolutionServiceFactory());
        }

        /// <summary>
        /// Added factories go after the built-ins. They are consulted only when no earlier factory
        /// accepts the query.
        /// </summary>
        public static void RegisterResolutionServiceFactory(IRootComponentResolutionServiceFactory factory)
        {
            Guard.ArgumentNotNull("factory", factory);
            lock (builtinServiceFactoriesLockObject)
            {
                builtinServiceFactories.Add(factory);
            }
        }

        /// <summary>
        /// Returns null when no factory accepts the query. ComponentDesignerHost turns that null
        /// into an InvalidOperationException.
        /// </summary>
        internal static IRootComponentResolutionService GetRootComponentResolutionService(IComponentDesignerHost host, NameValueCollection query)
        {
            IRootComponentResolutionService service;
            foreach (IRootComponentResolutionServiceFactory factory in builtinServiceFactories)
            {
                if (factory.TryCreate(host, query, out service))
                {
                    return service;
                }
            }
            return null;
        }

        #region IRootComponentResolutionService Members

        public abstract string BaseQuery { get; }

        public abstract object GetRootComponent(IComponentDesignerHost host);
        #endregion
    }
}
