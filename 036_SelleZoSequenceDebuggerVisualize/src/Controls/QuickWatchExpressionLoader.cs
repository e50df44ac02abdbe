/*
 * Picks the expression-editing UI for the QuickWatch page when child controls are created. After
 * ensuring visualizer configuration, it reads a factory name from dialog options built on the
 * current context and resolves that factory. The factory creates a provider for the page, and the
 * provider's IQuickWatchUIService is asked for its "ExpressionWindow" region. A region that is a
 * Control is added and ends the method.
 */
using System.Web.UI;
using SelleZo.Sequence.DebuggerVisualizers;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    public class QuickWatchExpressionLoader : Control
    {
        public QuickWatchExpressionLoader()
        {
        }

        protected override void CreateChildControls()
        {
            // Ensure visualizer configuration...
            WebVisualizerHost.EnsureConfiguration();

            string providerName = new WebDebuggerVisualizerDialogOptions(Context).FactoryInvariantName;

            if (!string.IsNullOrEmpty(providerName))
            {
                IVisualizerServiceProviderFactory factory = VisualizerServiceProviderFactories.GetFactory(providerName);

                if (factory != null)
                {
                    VisualizerServiceProvider provider = factory.CreateProvider(Page);

                    if (provider != null)
                    {
                        IQuickWatchUIService service = provider.GetService<IQuickWatchUIService>();

                        if (service != null)
                        {
                            Control control = service.GetRegion("ExpressionWindow", provider) as Control;

                            if (control != null)
                            {
                                Controls.Add(control);
                                return;
                            }
                        }
                    }
                }
            }

            // Reached on an empty factory name, on a null at any step of the chain, or when the
            // region is not a Control.
            Controls.Add(Page.LoadControl("QuickWatchExpression.ascx"));
        }
    }
}
