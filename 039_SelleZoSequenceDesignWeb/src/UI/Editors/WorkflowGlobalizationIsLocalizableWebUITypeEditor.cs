/*
 * Edits the workflow's IsLocalizable flag with a drop-down. Whenever the stored value is true and
 * the workflow uses a ResXResourceManager, a localization template is generated from the workflow
 * definition loaded by id.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System.ComponentModel;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Resources;
    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;

    public class WorkflowGlobalizationIsLocalizableWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowGlobalizationIsLocalizablePropertyGridItem(context);
        }

        private class WorkflowGlobalizationIsLocalizablePropertyGridItem : WebControls.PropertyGridDropDownItem
        {
            public WorkflowGlobalizationIsLocalizablePropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            protected override void SetValue(object value)
            {
                // The value is stored before it is read back, so the test below sees the converted
                // result and not the raw posted value.
                base.SetValue(value);

                // The unboxing requires the property to hold a bool. A false value only stores the
                // flag.
                if ((bool)GetValue())
                {
                    var activity = (Workflow)Instance;
                    var resourceManager = activity.Globalization.ResourceManager as ResXResourceManager;

                    if (resourceManager != null)
                    {
                        // The definition is loaded through the workflow definition service by the
                        // workflow's Id, and the template is generated from that definition rather
                        // than from the instance being edited.
                        var wds = activity.Context.Provider.GetService<IWorkflowDefinitionService>();
                        WorkflowLocalizationProvider.GenerateTemplate(wds.GetWorkflow(activity.Id), resourceManager);
                    }
                }
            }
        }
    }
}
