using SelleZo.Sequence.Activities;
using SelleZo.Sequence.DataStreams.Design.Views.Visuals;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design
{
    /// <summary>
    /// Provides a base class for the designer views of the <c>Visuals</c> data stream feature.
    /// </summary>
    public abstract class VisualDefinitionDesignerView : SequenceUserControl
    {
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///   Saves changes made in user interface of the designer.
        /// </summary>
        /// 
        /// <param name="component">
        ///   An object that represents the component being designed.
        /// </param>
        /////////////////////////////////////////////////////////////////////////
        protected internal abstract void SaveTo(object component);

        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///   Returns the component designer host of this designer view.
        /// </summary>
        //////////////////////////////////////////////////////////////////////////
        protected internal virtual IComponentDesignerHost Host
        {
            get 
            {
                // Naming containers are walked upward until a wizard service is found; with none,
                // the result is null.
                var parent = NamingContainer;

                while (parent != null)
                {
                    var wizardHost = parent as IVisualDefinitionWizardService;

                    if (wizardHost != null)
                    {
                        return wizardHost.Host;
                    }

                    parent = parent.Parent;
                }

                return null;
            }
        }
    }
}
