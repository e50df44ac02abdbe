using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Common base class that encapsulates the different <see cref="Visual"/> designer services.
    /// </summary>
    public abstract class VisualComponentDesigner : SequenceUserControl
    {
        /// <summary>
        /// Gets the reference to the designer host.
        /// </summary>
        public ComponentDesignerHost Host
        {
            // Returns null when the page is not an IComponentPage.
            get
            {
                var page = Page as IComponentPage;
                return page?.Host;
            }
        }

        /// <summary>
        /// Gets a service that helps during creation of visual definitions.
        /// </summary>
        public IVisualDefinitionWizardService Helper
        {
            get
            {
                // Goes through Host, so it throws when the page has no host.
                return Host.GetService<IVisualDefinitionWizardService>();
            }
        }

        /// <summary>
        /// Gets the associated <see cref="IVisualDefinitionEditor"/> instance.
        /// </summary>
        internal IVisualDefinitionEditor Editor
        {
            // This is a direct cast, so it throws if the hosting page does not implement
            // IVisualDefinitionEditor.
            get { return (IVisualDefinitionEditor)Page; }
        }
    }

    /// <summary>
    /// Base class for all <see cref="Visual"/> designer components.
    /// </summary>
    public abstract class VisualComponentDesignerView : ComponentDesignerView<Visual>
    {
        /// <summary>
        /// Gets the visual wizard service associated with the current page.
        /// </summary>
        public IVisualDefinitionWizardService VisualWizardService
        {
            get
            {
                return Host.GetService<IVisualDefinitionWizardService>();
            }
        }

        /// <summary>
        /// Gets the associated <see cref="IVisualDefinitionEditor"/> instance.
        /// </summary>
        internal IVisualDefinitionEditor Editor
        {
            get { return (IVisualDefinitionEditor)Page; }
        }
    }
}
