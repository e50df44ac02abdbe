/*
 * Adds one global workflow variable through a form page. On the first GET the page fills its
 * labels, validator messages and title, and on every request it hooks the master page's Add and
 * Cancel buttons. When Add passes all validators, including a name check that ignores case against
 * the stored global variables, the page opens an edit context on the global variable definition.
 * It then appends a new WorkflowVariable built from the form, submits the change, and redirects to
 * the variables management page with the URL-encoded QueryPath. The type combo box and the
 * max-length checkbox decide whether the string length panel is shown, enabled and set to the
 * default of 255.
 */
using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using Encoder = SelleZo.Sequence.Web.Security.AntiXss;

namespace SelleZo.Sequence.Design.Web.UI.Variables.Tables
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public partial class AddVariable : TableAddBasePage
    {
        /// <summary>
        /// Combo box value that marks the string type; only this type shows the length panel and
        /// stores a Size.
        /// </summary>
        const string TypeString = @"System.String";

        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.SetLabels();
                this.SetTitles();
            }

            // Subscribed on every request, postbacks included, because event subscriptions do not
            // survive between requests; without this a postback click on the master's Add button
            // would not reach OnAddButtonClick.
            Master.AddButtonClick += this.OnAddButtonClick;
            Master.CancelButtonClick += this.OnCancelButtonClick;
        }

        protected override void SetLabels()
        {
            // Set Text to Labels
            this.NameLabel.Text = Resources.RsFieldLabels.Name;
            this.AliasLabel.Text = Resources.RsFieldLabels.Alias;
            this.VariableTypesLable.Text = Resources.RsFieldLabels.Type;
            this.VisibleLabel.Text = Resources.RsFieldLabels.Visible;
            this.UsingMaxLengthLabel.Text = Resources.RsFieldLabels.UseMaxLength;
            this.LengthLabel.Text = Resources.RsFieldLabels.Length;

            // Set error messages
            this.StringSizeRequired.ErrorMessage = Resources.RsAlerts.StringLengthEmpty;
            this.NameRequired.ErrorMessage = Resources.RsAlerts.NameEmpty;
            this.VariableTypesRequired.ErrorMessage = Resources.RsAlerts.TypeNameEmpty;
            this.NameUnique.ErrorMessage = Resources.RsAlerts.NameUnique;
            this.NameSpecialCharacter.ErrorMessage = Resources.RsAlerts.NameSpecialCharacter2;
        }
 
        protected override void SetTitles()
        {
            this.lblTableName.Text = String.Format("{0}: {1}",
                Resources.RsFieldLabels.AddRecordTo,
                Resources.RsTableNames.GlobalVariablesView);
        }

        protected override void RegisterJavascriptVariables()
        {
        }

        protected void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.RedirectDataViewPage();
        }

        protected void OnAddButtonClick(object sender, EventArgs e)
        {
            // IsValid reflects the validators run for this postback; if any of them fails, nothing
            // is written and the page redisplays with its messages.
            if (Page.IsValid)
            {
                try
                {
                    using (WorkflowEditContext ctx = Engine.GetService<IWorkflowDesignService>().RequestEditContext(DefinitionService.GlobalVariables))
                    {
                        // Size stays null unless the type is System.String and the length box
                        // holds a number; e.g. string type with 255 entered gives Size 255, while
                        // a checked max-length box has emptied the text, so Value has no value and
                        // Size stays null.
                        int?  size = null;

                        if (VariableTypes.SelectedValue == TypeString && StringLength.Value.HasValue)
                            size = (int?)StringLength.Value;

                        // The edit context's root is cast to the global variable definition; the
                        // new item goes into its Items and is persisted only by SubmitChanges.
                        GlobalWorkflowVariableDefinition item = (GlobalWorkflowVariableDefinition)ctx.RootWorkflowElement;

                        // A blank alias falls back to the name, so Name "Total" with an empty
                        // Alias stores Alias "Total"; the type is resolved from the combo box
                        // value with Type.GetType.
                        item.Items.Add(new WorkflowVariable
                        {
                            IsGlobal = true,
                            Name = this.Name.Text,
                            Alias = String.IsNullOrEmpty(this.Alias.Text) ? this.Name.Text : this.Alias.Text,
                            Type = System.Type.GetType(VariableTypes.SelectedValue),
                            IsVisible = VisibleCheckbox.Checked,
                            Size = size
                        });
                        ctx.SubmitChanges();
                    }

                    // Runs after the using block, so the edit context is disposed first;
                    // Response.Redirect with endResponse true raises ThreadAbortException, which
                    // the empty catch absorbs so it is not shown as an error, while any other
                    // exception goes to the UI service's error display.
                    this.RedirectDataViewPage();
                }
                catch (ThreadAbortException) { /* Redirect */}
                catch (Exception ex)
                {
                    this.GetService<IUIService>().ShowError(ex);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Set on every render, before the base pre-render runs, so the master page has the
            // data view page to point to.
            Master.DataViewPageName = @"../Variables/Tables/VariablesManagement.aspx";
            base.OnPreRender(e);
        }

        protected override void RedirectDataViewPage()
        {
            // QueryPath is URL-encoded so the management page gets it back intact; endResponse
            // true ends this request here.
            Response.Redirect(@"~/Web/UI/Variables/Tables/VariablesManagement.aspx?queryPath=" + Encoder.UrlEncode(QueryPath), true);
        }

        protected void OnNameUniqueServerValidate(object source, ServerValidateEventArgs args)
        {
            // Starts valid, so when the global definition is not a
            // GlobalWorkflowVariableDefinition or has no Items, the name passes this check.
            args.IsValid = true;

            GlobalWorkflowVariableDefinition globalWorkFlowDefinition = (DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition);
            if (globalWorkFlowDefinition != null && globalWorkFlowDefinition.Items != null)
            {
                // Fails when any existing variable has the same name ignoring case; "Counter"
                // clashes with an existing "counter".
                args.IsValid = !globalWorkFlowDefinition.Items.Any(
                    gv => String.Equals(gv.Name, args.Value, StringComparison.OrdinalIgnoreCase)
                );
            }  
        }

        protected void OnUsingMaxLengthCheckedChanged(object sender, EventArgs e)
        {
            this.SetStringSizeTextBoxSetting();
        }
        
        private void SetStringSizeTextBoxSetting()
        {
            // The length box and its required validator are enabled together, and only while max
            // length is unchecked, so an empty length is rejected only when a length is expected.
            this.StringLength.Enabled = this.StringSizeRequired.Enabled = !(this.UsingMaxLength.Checked);
            if (this.UsingMaxLength.Checked)
            {
                // Max length means no explicit size, so the text is cleared, which later yields a
                // null Size.
                this.StringLength.Text = String.Empty;
            }
            else if (this.StringLength.Text == String.Empty)
            {
                // Unchecking max length with an empty box restores the default of 255.
                this.SetDefaultStingSize();
            }
        }
        
        protected void OnVariableTypesSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.SetStringSizePanelSettings();
        }

        private void SetStringSizePanelSettings()
        {
            // For System.String the panel shows and its controls are synced with the checkbox; for
            // any other type the panel hides and its values reset, so switching back to string
            // shows an unchecked box with 255.
            if (this.VariableTypes.SelectedValue == TypeString)
            {
                this.StringLengthPanel.Visible = true;
                this.LengthLabel.Enabled = true;
                this.SetStringSizeTextBoxSetting();
            }
            else
            {
                this.StringLengthPanel.Visible = false;
                this.SetDefaultStingSize();
            }
        }
        
        private void SetDefaultStingSize()
        {
            this.UsingMaxLength.Checked = false;
            this.StringLength.Text = "255";
        }

        #endregion
        #region Properties

        public TableAddPage Master
        {
            get
            {
                // Casts the page's master page; a master page of another type throws
                // InvalidCastException here.
                return (TableAddPage)Page.Master;
            }
        }

        #endregion
    }
}
