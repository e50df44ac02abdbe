namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Jobs;
    using SelleZo.Sequence.Jobs.Design;

    /// <summary>
    /// Like the settings editor, it takes its designer host from the naming container that
    /// implements IJobDefinitionEditor. When there is no such container, it returns null.
    /// </summary>
    public class JobDefinitionTriggerEditor : JobDefinitionDesignerView
    {
        protected internal override IComponentDesignerHost Host
        {
            get { var editor = this.NamingContainer as IJobDefinitionEditor; return editor != null ? editor.Host : null; }
        }

        // The view has no inputs of its own, so it writes nothing to the definition.
        protected internal override void SaveTo(JobDefinition component)
        {
        }
    }
}
