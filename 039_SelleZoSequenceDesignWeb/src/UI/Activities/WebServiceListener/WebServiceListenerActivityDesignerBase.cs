/*
 * An abstract base for web service listener activity designers. It makes each derived designer
 * submit only the workflow definition, with a timeout of 0.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.InProcessServiceConsumers;
using IOPath = System.IO.Path;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public abstract class WebServiceListenerActivityDesignerBase : ActivityDesigner
    {
        #region Methods

        public override void GetSubmitChangesArguments(out Runtime.WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = Runtime.WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }

        #endregion
    }
}
