/*
 * Builds the dialog that sets, shows and clears the single display field of a workflow. On the
 * first load it reads the workflow's current display field into two text boxes and shows either
 * the Add button or the Modify and Remove buttons. It also limits the expression tree view to form
 * activities. Finish and Remove each open an edit context on the workflow, change DisplayField,
 * and call SubmitChanges. Finish then closes the dialog on the client. All steps depend on
 * WorkflowId, which is set from the query string at the start of every request.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	using WorkflowPage = SelleZo.Sequence.Studio.BasePages.WorkflowPage; // the Studio's own base page
    using System;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Studio.BasePages;
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Web;
    
    public class StepSetDisplay : WorkflowPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DisplayFieldsPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The constructor throws when workflowId is missing or is not a GUID, so no part of
            // the page works without it; it runs on postbacks too because the click handlers need
            // it.
            WorkflowId = new Guid(Request.QueryString["workflowId"]);

            if (!Page.IsPostBack)
            {

                // The tree view and buttons are set up on the first request only; on later
                // postbacks they keep whatever state the controls carry across postbacks.
                var treeView = this.DisplayFieldsPage.FindControl<SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTreeView>("WfExpTreeView");

                var addButton = this.DisplayFieldsPage.FindControl<WizardButton>("AddButton");
                var modifyButton = this.DisplayFieldsPage.FindControl<WizardButton>("ModifyButton");
                var removeButton = this.DisplayFieldsPage.FindControl<WizardButton>("RemoveButton");

                treeView.ExcludeStatistics = true;
                treeView.ExcludeWorkflowProperties = true;
                treeView.ExcludeActivityProperties = true;
                // Only activities of these two form-activity interfaces are offered in the tree,
                // and statistics, workflow properties and activity properties are hidden.
                treeView.ActivityTypesFilter = new Type[] { typeof(SelleZo.Sequence.Activities.IFormActivity),
                                                             typeof(SelleZo.Sequence.Forms.Activities.IFormActivity) };

                var displayFieldValue = Workflow.DisplayField;

                if (displayFieldValue != null)
                {
                    // An existing display field can be changed or removed but not added again;
                    // with no field only the Add button appears.
                    modifyButton.Visible = true;
                    removeButton.Visible = true;

                    if (displayFieldValue.FieldValue != null)
                    {
                        try
                        {
                            // The stored expression is still shown when it points at something
                            // that has gone, so the user can see and replace it; the two checks
                            // below only add a message.
                            this.DisplayFieldTextBox.Text = displayFieldValue.FieldValue.ToString();

                            if (!displayFieldValue.FieldValueInfo.HasActivity)
                            {
                                this.ShowError("The selected activity does not exist.");
                            }
                            else if (!displayFieldValue.FieldValueInfo.HasDataField)
                            {
                                this.ShowError("The selected data field does not exist.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Anything thrown while reading the expression info is shown to the
                            // user instead of failing the page.
                            this.ShowError(ex.Message);
                        }
                    }

                    this.DisplayFieldNameTextBox.Text = displayFieldValue.Name;
                }
                else
                {
                    addButton.Visible = true;
                }
            }
        }

        private TextBox DisplayFieldTextBox
        {
            get
            {
                return DisplayFieldsPage.FindControl<TextBox>("DisplayFieldTextBox");
            }
        }

        private TextBox DisplayFieldNameTextBox
        {
            get
            {
                return DisplayFieldsPage.FindControl<TextBox>("DisplayFieldNameTextBox");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // ReadOnly is set during Render, after view state has been saved, so the flag only
            // affects the emitted markup and is not in force when the next postback's value is
            // read.
            DisplayFieldTextBox.ReadOnly = true;
            base.Render(writer);
        }

        protected void FinishButton_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // The edit context is disposed at the end of the using block whether or not
                // SubmitChanges succeeded.
                using (var editContext = this.DesignService.RequestEditContext(this.Workflow))
                {
                    var workflow = (Workflow)editContext.RootWorkflowElement;

                    var displayField = new WorkflowDisplayField();
                    displayField.Name = DisplayFieldNameTextBox.Text;
                    // The text is turned into an expression by an explicit conversion; if that
                    // conversion throws, nothing is submitted and the message is shown.
                    displayField.FieldValue = (SelleZo.Sequence.Expressions.SqExpression)this.DisplayFieldTextBox.Text;

                    workflow.DisplayField = displayField;

                    editContext.SubmitChanges();

                    // The dialog is closed only after SubmitChanges returned without throwing.
                    ScriptManager.RegisterStartupScript(Page, typeof(Page), "close", "top.closeDialog(window);", true);
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        protected void RemoveButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (var editContext = this.DesignService.RequestEditContext(this.Workflow))
                {
                    var workflow = (Workflow)editContext.RootWorkflowElement;
                    // Setting DisplayField to null removes it; the text boxes are cleared before
                    // the change is submitted.
                    workflow.DisplayField = null;

                    this.DisplayFieldNameTextBox.Text = null;
                    this.DisplayFieldTextBox.Text = null;

                    editContext.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                this.GetService<SelleZo.Sequence.Design.Web.IUIService>().ShowError(ex.Message);
            }
        }

        protected void OnWfExpTreeViewPopulating(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTreeNodePopulatingEventArgs e)
        {

        }

        protected void OnWfExpTreeViewRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            // The expression tree evaluates against the current workflow, passed as its only
            // runtime argument.
            e.RuntimeArguments = new object[] { this.Workflow };
        }
    }
}
