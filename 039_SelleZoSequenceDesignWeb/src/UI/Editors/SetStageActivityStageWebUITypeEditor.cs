/*
 * Edits the stage of a SetStageActivity through a window-open item whose wizard options are
 * created in the constructor. At pre-render the shown text depends on the stage: a constant stage
 * shows its evaluated string, and any other stage shows its ToString form.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using Activities = SelleZo.Sequence.Design.Web.UI.Activities;
    using SelleZo.Sequence.Activities;

    public class SetStageActivityStageWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new StagePropertyGridWindowOpenItem(context);
        }

        private class StagePropertyGridWindowOpenItem : WebControls.PropertyGridWindowOpenItem
        {
            public StagePropertyGridWindowOpenItem(ITypeDescriptorContext context) : base(context)
            {
                // The options are fixed when the item is created, from the context's instance cast
                // to Activity.
                OpenWindowOptions = new Activities.SetStage.SetStageActivityStageWizardOptions((Activity)context.Instance, this);
            }

            protected override void OnPreRender(EventArgs e)
            {
                var activity = Instance as SetStageActivity;

                // In both branches a null Stage shows an empty string.
                if (SetStageActivityExtension.IsStageConstantValue(activity))
                    Text = (activity.Stage != null) ? activity.Stage.Invoke<string>(activity) : string.Empty;
                else
                    Text = (activity.Stage != null) ? activity.Stage.ToString() : string.Empty;

                base.OnPreRender(e);
            }
        }
    }
}
