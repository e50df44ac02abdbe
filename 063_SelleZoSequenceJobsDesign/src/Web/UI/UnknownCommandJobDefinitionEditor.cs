/*
 * Job definition designer view that has no inputs of its own. It finds its designer host through
 * its naming container and writes nothing back when saved.
 */
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Design.Data;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    public class UnknownCommandJobDefinitionEditor : JobDefinitionDesignerView
    {
        #region Internal Override Methods And Properties

        protected internal override SelleZo.Sequence.Design.Web.IComponentDesignerHost Host
        {
            get 
            {
                // The host comes from the naming container only when that container is an
                // IJobDefinitionEditor; in every other case, including no container at all, the
                // property returns null.
                var host = this.NamingContainer as IJobDefinitionEditor;

                if (host != null)
                    return host.Host;

                return null;
            }
        }

        // The view has no inputs of its own, so it writes nothing to the definition.
        protected internal override void SaveTo(JobDefinition component)
        {
        }

        #endregion

    }
}
