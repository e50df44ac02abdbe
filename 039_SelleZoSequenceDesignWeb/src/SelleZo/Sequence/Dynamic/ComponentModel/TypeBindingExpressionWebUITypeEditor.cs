/*
 * Supplies the web property-grid control that edits a type binding's expression in a modal wizard.
 * Before rendering, the control finds the workflow and activity from the hosting page and builds
 * the wizard options. It narrows those options to the bound primitive or enum type, adds the chain
 * of data sources from enclosing bindings, and lets enclosing controls adjust them before storing
 * them. Inside a binding editor it also wires the value box to the client-side expression tree.
 * The binding being edited is found from the grid item's instance, and the type of that instance
 * decides the lookup.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    public sealed class TypeBindingExpressionWebUITypeEditor : SelleZo.Sequence.Design.Web.WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new TypeBindingExpressionPropertyGridItem(context);
        }

        sealed class TypeBindingExpressionPropertyGridItem : PropertyGridShowModalDialogItem
        {
            public TypeBindingExpressionPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            /// Runs at each pre-render, so the options are rebuilt from the current binding state
            /// every time.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                Workflow workflow = null;
                SelleZo.Sequence.Activity activity = null;

                IWorkflowPage workflowPage = this.Page as IWorkflowPage;
                if (workflowPage != null)
                {
                    workflow = workflowPage.Workflow;
                }

                // The page interfaces are tried first and the designer host's root component
                // second; each fallback runs only if the earlier source gave nothing.
                if (workflow == null)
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

                if (activity == null)
                {
                    IComponentPage componentPage = this.Page as IComponentPage;
                    if (componentPage != null && componentPage.Host != null)
                    {
                        // When the activity comes from the host, its own workflow replaces any
                        // workflow found earlier, so the two belong together.
                        activity = componentPage.Host.RootComponent as SelleZo.Sequence.Activity;
                        if (activity != null)
                        {
                            workflow = activity.Workflow;
                        }
                    }
                }

                WorkflowExpressionWizardOptions options;
                // Without both a workflow and an activity, the wizard opens as a page of its own
                // that carries over the current query string, in a fixed 1024 by 768 window.
                if (workflow == null || activity == null)
                {
                    options = new WorkflowExpressionWizardOptions(this, this.Page.Request.Url.Query);
                    options.Url = "~/Web/UI/Expressions/WorkflowExpressionWizard.aspx";
                    options.Width = Unit.Pixel(1024);
                    options.Height = Unit.Pixel(768);
                    options.Scrollable = false;
                    options.Resizable = true;
                    options.ShowStatusBar = false;
                    options.CancelPostBack = true;
                }
                else
                {
                    options = new WorkflowExpressionWizardOptions(this, workflow, activity);
                }

                // These settings are applied after both branches, so they override whatever either
                // constructor or branch chose.
                options.AllowComplexTypeSelection = true;
                options.ClientValueControl = this.Value.ClientID;
                options.CancelPostBack = false;

                TypeBinding typeBinding = this.GetTypeBinding();

                if (typeBinding is PrimitiveTypeBinding)
                {
                    // Nullable wrappers are removed first, so a binding of int? is treated as int;
                    // enums pass their assembly-qualified name instead of a type code.
                    Type type = typeBinding.Type.GetNonNullableType();
                    if (type.IsEnum)
                    {
                        options.ShowEnumValues = true;
                        options.ExpressionClrType = type.AssemblyQualifiedName;
                    }
                    else
                    {
                        options.ExpressionType = type.TypeToTypeCode();
                    }
                }

                List<string> dataSourcePath = new List<string>();
                // The walk starts at the parent, so the binding's own DataSource is not part of
                // the path; an empty path leaves the option unset.
                this.InitializeDataSourcePath(typeBinding.Parent, dataSourcePath);
                if (dataSourcePath.Count > 0)
                {
                    options.DataSourcePath = dataSourcePath.ToArray();
                }

                // Every ancestor that implements the controller interface receives the options,
                // nearest first, so outer controllers run later and can overwrite settings made by
                // inner ones.
                for (Control control = this.Parent; control != null; control = control.Parent)
                {
                    IWorkflowExpressionWizardOptionsController controller = control as IWorkflowExpressionWizardOptionsController;
                    if (controller != null)
                    {
                        controller.OnCreated(options);
                    }
                }

                // Assigned only after all controllers have run, so the stored options include
                // their changes.
                this.Options = options;

                if (this.GetEditor() != null)
                {
                    // When the focus is in the TypeBinding value textbox box, set it as the target TextBox in the ExpressionTree.
                    TextBox valueTextBox = this.Value as TextBox;
                    if (valueTextBox != null)
                    {
                        valueTextBox.Attributes["onfocus"] = "SetExpressionTreeTarget(\"" + this.Value.ClientID + "\");";
                    }

                    string bindingValue = typeBinding.Value;

                    // Primitive bindings always take the default target, whichever property is
                    // being edited.
                    if (typeBinding is PrimitiveTypeBinding ||
                        (this.PropertyDescriptor.Name == "DataSource" && (String.IsNullOrEmpty(bindingValue))) ||
                        (this.PropertyDescriptor.Name == "Value" && (!String.IsNullOrEmpty(bindingValue))))
                    {
                        // In the case of a DataSource, we set the ExpressionTree target as the DataSource textbox only if there is currently no value in it
                        // In the case of a Value, we set the ExpressionTree target as the Value textbox only if there is currently a value in it
                        ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "DefaultExpressionTreeTarget", "SetDefaultExpressionTreeTarget(\"" + this.Value.ClientID + "\");", true);
                    }
                }

                base.OnPreRender(e);
            }

            /// <summary>
            /// A named-binding descriptor yields its inner type binding, and a method descriptor
            /// yields the binding carried by a MethodBindingEditorBindingPropertyDescriptor.
            /// Otherwise Instance is taken as a TypeTypeBindingTypeDescriptor, whose binding is
            /// itself the type binding.
            /// </summary>
            private TypeBinding GetTypeBinding()
            {
                if (this.Instance is NamedTypeBindingTypeDescriptor)
                {
                    return ((NamedTypeBindingTypeDescriptor)this.Instance).Binding.TypeBinding;
                }

                if (this.Instance is MethodBindingTypeDescriptor)
                {
                    MethodBindingEditorBindingPropertyDescriptor bindingDescriptor = this.PropertyDescriptor as MethodBindingEditorBindingPropertyDescriptor;
                    if (bindingDescriptor != null)
                    {
                        return bindingDescriptor.Binding.TypeBinding;
                    }
                }

                return ((TypeTypeBindingTypeDescriptor)this.Instance).Binding;
            }

            /// <summary>
            /// Searches only the ancestors, starting at the parent, and returns the nearest one
            /// that implements IBindingEditor, or null if none does.
            /// </summary>
            private IBindingEditor GetEditor()
            {
                Control control = this;
                while (control != null)
                {
                    control = control.Parent;
                    IBindingEditor editor = control as IBindingEditor;
                    if (editor != null)
                    {
                        return editor;
                    }
                }

                return null;
            }

            /// <summary>
            /// Recursing before adding puts the outermost data source first. If a TypeTypeBinding
            /// with DataSource "Orders" contains a ListTypeBinding with DataSource "Lines", the
            /// path is ["Orders", "Lines"]. Other binding kinds and empty data sources add nothing
            /// but do not stop the walk.
            /// </summary>
            private void InitializeDataSourcePath(Binding binding, List<string> dataSourcePath)
            {
                if (binding != null)
                {
                    this.InitializeDataSourcePath(binding.Parent, dataSourcePath);

                    string dataSource = null;
                    if (binding is TypeTypeBinding)
                    {
                        dataSource = ((TypeTypeBinding)binding).DataSource;
                    }
                    else if (binding is ListTypeBinding)
                    {
                        dataSource = ((ListTypeBinding)binding).DataSource;
                    }

                    if (!String.IsNullOrEmpty(dataSource))
                    {
                        dataSourcePath.Add(dataSource);
                    }
                }
            }
        }
    }
}
