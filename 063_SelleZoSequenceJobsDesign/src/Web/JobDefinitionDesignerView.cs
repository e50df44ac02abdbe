/*
 * Base user control for panels inside the job definition editor. It finds the editor's designer
 * host by walking up from its naming container and exposes the definition being edited through
 * that host. It also maps the untyped IComponentDesignerView.SaveTo onto a typed SaveTo that
 * subclasses implement.
 */
using System.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Design.Web.UI.Jobs;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    public abstract class JobDefinitionDesignerView : SequenceUserControl, IComponentDesignerView
    {
        protected internal abstract void SaveTo(JobDefinition component);

        protected internal virtual IComponentDesignerHost Host
        {
            get
            {
                // Starts at NamingContainer rather than at this control, then climbs through
                // Parent and returns the Host of the first IJobDefinitionEditor it meets; the
                // result is null when no ancestor is an editor.
                Control control = this.NamingContainer;
                while (control != null)
                {
                    IJobDefinitionEditor editor = control as IJobDefinitionEditor;
                    if (editor != null)
                    {
                        return editor.Host;
                    }
                    control = control.Parent;
                }
                return null;
            }
        }

        protected JobDefinition Definition
        {
            // Relies on Host, so using it in a control outside an editor throws
            // NullReferenceException.
            get { return (JobDefinition)Host.Designer.Component; }
        }

        void IComponentDesignerView.SaveTo(object component)
        {
            // A component that is not a JobDefinition makes this cast throw InvalidCastException
            // before the subclass runs.
            SaveTo((JobDefinition)component);
        }
    }
}
