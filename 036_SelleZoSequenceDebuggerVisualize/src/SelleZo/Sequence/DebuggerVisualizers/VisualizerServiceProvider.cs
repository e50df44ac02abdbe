using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// The services a debugger front end hands the visualizers for one page: the evaluation of
    /// debuggee expressions (<see cref="IDebuggeeExpressionEvaluator"/>), the quick watch's regions
    /// (<see cref="IQuickWatchUIService"/>).
    /// </summary>
    public class VisualizerServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        public virtual object GetService(Type serviceType)
        {
            object service;
            return services.TryGetValue(serviceType, out service) ? service : null;
        }

        public T GetService<T>() where T : class
        {
            return GetService(typeof(T)) as T;
        }
    }

    /// <summary>Makes the visualizer services of a page.</summary>
    public interface IVisualizerServiceProviderFactory
    {
        VisualizerServiceProvider CreateProvider(System.Web.UI.Page page);
    }

    /// <summary>Evaluates a debuggee expression of the debugger the visualizers were opened from.</summary>
    public interface IDebuggeeExpressionEvaluator
    {
        object Evaluate(string expression, IVisualizerTrace trace);
    }

    /// <summary>Gives the controls a debugger front end shows in the quick watch's regions.</summary>
    public interface IQuickWatchUIService
    {
        object GetRegion(string regionName, VisualizerServiceProvider provider);
    }
}
