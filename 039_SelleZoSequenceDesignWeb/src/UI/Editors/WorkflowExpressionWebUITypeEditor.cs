/*
 * Edits expression-valued properties through a modal expression wizard launched from the property
 * grid. For an editable property, OnPreRender calls the virtual CreateOptions. It gathers the
 * workflow, activity and form from interfaces the hosting page implements and reads format and
 * validation rules from the property's attributes. It then lets the page adjust the result. The
 * item type is protected so derived editors can replace its value controls or extend
 * CreateOptions.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Forms;
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    public class WorkflowExpressionWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowExpressionPropertyGridItem(context);
        }

        /// <summary>
        /// Derived items in the multiline and code editors override CreateLabelControl,
        /// CreateValueControl and CreateOptions.
        /// </summary>
        protected class WorkflowExpressionPropertyGridItem : PropertyGridShowModalDialogItem
        {
            public WorkflowExpressionPropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            protected override void OnPreRender(EventArgs e)
            {
                // Read-only properties get no wizard options from this item.
                if (!IsPropertyReadOnly)
                {
                    Options = CreateOptions();                    
                }

                base.OnPreRender(e);
            }

            /// <summary>
            /// Context is looked up in order, and a later source mostly fills only what an earlier
            /// one left null. The exception is the activity path, which can overwrite the workflow.
            /// </summary>
            protected virtual WorkflowExpressionWizardOptions CreateOptions()
            {
                Workflow workflow = null;
                Activity activity = null;
                Form form = null;

                IWorkflowPage workflowPage = this.Page as IWorkflowPage;
                if (workflowPage != null)
                {
                    workflow = workflowPage.Workflow;
                }
                // If the page gives no workflow directly, the designer host's root component is
                // used when it is a Workflow.
                if (workflow == null && this.Page is IComponentPage)
                {
                    IComponentPage componentPage = this.Page as IComponentPage;
                    if (componentPage != null && componentPage.Host != null)
                    {
                        workflow = componentPage.Host.RootComponent as Workflow;
                    }
                }

                IActivityPage activityPage = this.Page as IActivityPage;
                if (activityPage != null)
                {
                    activity = activityPage.Activity;
                }

                // An activity found through the host replaces the workflow with the activity's
                // own, even if one was already found. Example: workflow W1 from IWorkflowPage and
                // host root activity A in W2 gives workflow W2.
                if (activity == null && this.Page is IComponentPage)
                {
                    IComponentPage componentPage = this.Page as IComponentPage;
                    if (componentPage != null && componentPage.Host != null)
                    {
                        activity = componentPage.Host.RootComponent as Activity;
                        if (activity != null)
                            workflow = activity.Workflow;
                    }
                }

                IFormPage formPage = this.Page as IFormPage;
                if (formPage != null)
                {
                    form = formPage.Form;
                }

                WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, workflow, activity, form);
                // With a null Value, no client value control is named.
                options.ClientValueControl = Value?.ClientID;
                options.CancelPostBack = false;

                SqExpressionAttribute expAtt = (SqExpressionAttribute)this.PropertyDescriptor.Attributes[typeof(SqExpressionAttribute)];
                // When no attribute comes back, the format keeps the options' default.
                if (expAtt != null)
                {
                    options.ExpressionFormat = expAtt.Format;
                }

                // ExpressionValidationAttribute takes precedence, and when it is present
                // RequiredAttribute is not consulted.
                ExpressionValidationAttribute expValAtt = (ExpressionValidationAttribute)PropertyDescriptor.Attributes[typeof(ExpressionValidationAttribute)];
                if (expValAtt != null)
                {
                    if (expValAtt.IsRequired)
                    {
                        options.ValidateEmptyExpression = true;
                    }
                    if (expValAtt.ExpectedType != null)
                    {
                        // The expected type is passed as its assembly-qualified name string.
                        options.ExpressionClrType = expValAtt.ExpectedType.AssemblyQualifiedName;
                    }
                    // Type conversion is changed only when the attribute marks UseTypeConvert as
                    // set. Then the flag is inverted: UseTypeConvert false gives
                    // DisableTypeConvert true.
                    if (expValAtt.UseTypeConvertSet)
                    {
                        options.DisableTypeConvert = !expValAtt.UseTypeConvert;
                    }
                    // Any ExpressionValidationAttribute turns on validation at close, even if it
                    // neither requires a value nor names a type.
                    options.ValidateOnClose = true;
                }
                else if (PropertyDescriptor.Attributes[typeof(RequiredAttribute)] != null)
                {
                    // Without a validation attribute, a RequiredAttribute alone still demands a
                    // non-empty expression, checked on close.
                    options.ValidateEmptyExpression = true;
                    options.ValidateOnClose = true;
                }

                // The page gets the last word, since OnCreated runs after all page and attribute
                // settings are applied.
                IWorkflowExpressionWizardOptionsController controller = this.Page as IWorkflowExpressionWizardOptionsController;
                if (controller != null)
                {
                    controller.OnCreated(options);
                }

                return options;
            }
        }
    }
}
