/*
 * Base user control for one view of a workflow element designer. It reaches the designer host
 * through its containing page and keeps an Initialized flag in view state, so the flag carries
 * across postbacks. SaveTo does nothing here; derived views write their inputs into the element.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ComponentModel.Subscription;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowElementDesignerView<T> : SequenceUserControl, IWorkflowElementDesignerView<T>
        where T : WorkflowElement
    {
        public WorkflowElementDesignerHost<T> Host
        {
            get
            {
                // Returns null when the control sits on any page other than a WorkflowElementPage
                // of the same T.
                WorkflowElementPage<T> page = Page as WorkflowElementPage<T>;
                if (page != null)
                    return page.Host;
                return null;
            }
        }
        
        protected bool Initialized
        {
            get { return this.ViewState.Get<bool>("Initialized"); }
            set { this.ViewState.Set<bool>("Initialized", value); }
        }

        public virtual void SaveTo(T workflowElement)
        {
        }
    }
}
