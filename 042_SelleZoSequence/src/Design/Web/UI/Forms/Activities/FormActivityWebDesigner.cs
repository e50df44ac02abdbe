using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Activities;
using SelleZo.Sequence.Design.Web.UI.Extensions;

namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    /// <summary>
    /// Defines the web designer interface for form activity derived classes.
    /// </summary>
    public sealed class FormActivityWebDesigner : WorkflowElementWebDesigner<Activity>
    {
        #region Constructor

        public FormActivityWebDesigner()
            : base()
        {
        }

        #endregion

        #region IActivityWebDesigner

        /// <summary>
        /// DesignerWindow opens the form definition editor, and WizardWindow opens the form activity
        /// wizard.
        /// </summary>
        public override object GetView(WebDesignerWindowType viewType)
        {
            switch (viewType)
            {
                case WebDesignerWindowType.DesignerWindow:
                    return Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/UXStudio/FormDefinitionWindowView.ascx");

                case WebDesignerWindowType.WizardWindow:
                    return Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Extensions/Forms/Activities/FormActivityWizard.ascx");

                default:
                    // Any other window type has no view, and callers get null.
                    return null;
            }
        }

        #endregion
    }
}
