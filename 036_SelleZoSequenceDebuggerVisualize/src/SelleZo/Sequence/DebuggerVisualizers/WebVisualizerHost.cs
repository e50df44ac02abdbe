using System;
using System.Web;
using System.Web.UI;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// Evaluates the debuggee expression of a visualizer window: the expression comes from the
    /// request ("vis.e") or from the quick watch's text box; the evaluator is the one the visualizer
    /// service provider of the window's factory ("vis.f") gives for the page. The window's title
    /// comes from "vis.n" (a key chosen here).
    /// </summary>
    public class WebVisualizerHost
    {
        public const string ExpressionQueryStringKey = "vis.e";
        public const string VisualizerNameQueryStringKey = "vis.n";

        private static readonly object configurationLock = new object();
        private static bool configured;

        private readonly HttpContext context;
        private readonly Page page;
        private bool sourceEvaluated;
        private object source;

        public WebVisualizerHost(HttpContext context, Page page)
            : this(context == null ? null : context.Request.QueryString[ExpressionQueryStringKey], context, page, null)
        {
        }

        public WebVisualizerHost(string expression, HttpContext context, Page page, IVisualizerTrace trace)
        {
            Expression = expression;
            Trace = trace;
            this.context = context;
            this.page = page;
        }

        public string Expression { get; private set; }

        public IVisualizerTrace Trace { get; private set; }

        public string VisualizerName
        {
            get
            {
                string name = context == null ? null : context.Request.QueryString[VisualizerNameQueryStringKey];
                return string.IsNullOrEmpty(name) ? "Visualizer" : name;
            }
        }

        /// <summary>The expression's value, evaluated anew on each read; evaluation errors are thrown.</summary>
        public object DebuggeeObject
        {
            get { return Evaluate(); }
        }

        /// <summary>The expression's value, evaluated on the first read only and kept for this host.</summary>
        public object DebuggeeObjectSource
        {
            get
            {
                if (!sourceEvaluated)
                {
                    source = Evaluate();
                    sourceEvaluated = true;
                }
                return source;
            }
        }

        /// <summary>Registers the factories listed in the application's settings, once.</summary>
        public static void EnsureConfiguration()
        {
            lock (configurationLock)
            {
                if (!configured)
                {
                    VisualizerServiceProviderFactories.LoadConfiguration();
                    configured = true;
                }
            }
        }

        private object Evaluate()
        {
            EnsureConfiguration();

            IDebuggeeExpressionEvaluator evaluator = null;
            IVisualizerServiceProviderFactory factory = VisualizerServiceProviderFactories.GetFactory(new WebDebuggerVisualizerDialogOptions(context).FactoryInvariantName);
            if (factory != null)
            {
                VisualizerServiceProvider provider = factory.CreateProvider(page);
                if (provider != null)
                {
                    evaluator = provider.GetService<IDebuggeeExpressionEvaluator>();
                }
            }

            if (evaluator == null)
            {
                throw new InvalidOperationException("No debugger evaluates expressions for this window.");
            }

            if (Trace != null)
            {
                Trace.TraceMessage("Evaluating " + Expression);
            }
            return evaluator.Evaluate(Expression, Trace);
        }
    }
}
