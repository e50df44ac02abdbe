/*
 * Edits one existing global workflow variable, chosen by the Name value of the request. The
 * variable is looked up from the stored global definition and cached for the request, and LoadData
 * copies its fields into the form before syncing the string length panel to its type. On Update,
 * after validation, the page opens an edit context on the global definition and finds the entry
 * again by its original name. It then overwrites the entry's fields from the form, submits, and
 * redirects to the variables management page with the URL-encoded QueryPath. Labels and title are
 * filled in OnPreRender on the first GET, and the master's Update and Cancel buttons are hooked on
 * every request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Threading;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using Res = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsFieldLabels;

using SelleZo.Rad.Web.UI;
using Encoder = SelleZo.Sequence.Web.Security.AntiXss;

namespace SelleZo.Sequence.Design.Web.UI.Variables.Tables
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public partial class UpdateVariable : TableUpdateBasePage
    {
        /// <summary>
        /// Combo box value for the string type; only this type keeps a Size.
        /// </summary>
        const string TypeString = @"System.String";
        #region Methods

        // State variables
        WorkflowVariable variable;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // UpdateClientClick is set to an empty string before the server-side handlers are
            // hooked; the handlers are attached on every request because subscriptions do not
            // carry across postbacks.
            Master.UpdateClientClick = String.Empty;
            Master.UpdateButtonClick += this.OnUpdateButtonClick;
            Master.CancelButtonClick += this.OnCancelButtonClick;
        }

        public string VariableName
        {
            get
            {
                // Read through the request indexer, which looks the key up in the query string,
                // form, cookies and server variables in turn; it stays the original name even
                // after the form renames the variable.
                return Request["Name"];
            }
        }

        public WorkflowVariable Variable
        {
            get
            {
                // Cached for the rest of the request once found; names match ignoring case, and
                // when nothing matches the result is null, so the next call searches again.
                if (variable == null &&
                    !String.IsNullOrEmpty(VariableName))
                {
                    var globalWorkFlowDefinition = (DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition);

                    variable = globalWorkFlowDefinition
                        .Items.FirstOrDefault(g => g.Name.Equals(VariableName, StringComparison.OrdinalIgnoreCase));
                }
                return variable;
            }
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
                Resources.RsFieldLabels.UpdateTable,
                Resources.RsTableNames.GlobalVariablesView);
        }

        protected override void LoadData()
        {
            // Base loading runs first, and then every form field is filled from Variable.
            base.LoadData();
            this.Name.Text = Variable.Name;
            this.Alias.Text = Variable.Alias;
            this.VariableTypes.SelectedValue = Variable.Type.ToString();
            this.VisibleCheckbox.Checked = Variable.IsVisible;
            // A stored Size means a fixed length: Size 100 gives an unchecked box and "100", while
            // no Size gives a checked box and empty text.
            this.UsingMaxLength.Checked = !(Variable.Size.HasValue);
            this.StringLength.Text = Variable.Size.HasValue ? Variable.Size.Value.ToString() : String.Empty;

            // Runs last so the panel follows the loaded type; a non-string variable hides the
            // panel and resets its length fields to 255, unchecked.
            this.SetStringSizePanelSettings();
        }

        protected void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.RedirectDataViewPage();
        }

        protected void OnUpdateButtonClick(object sender, EventArgs e)
        {
            // When any validator failed, nothing is written and the page redisplays with its
            // messages.
            if (Page.IsValid)
            {
                try
                {
                    using (WorkflowEditContext ctx = Engine.GetService<IWorkflowDesignService>().RequestEditContext(DefinitionService.GlobalVariables))
                    {
                        GlobalWorkflowVariableDefinition item = (GlobalWorkflowVariableDefinition)ctx.RootWorkflowElement;

                        // Looked up under the edit context's root rather than taken from the
                        // cached Variable, so the changes land in the definition being edited; the
                        // match uses the original name from the request, ignoring case.
                        var variable = item.Items.FirstOrDefault(g => g.Name.Equals(VariableName, StringComparison.OrdinalIgnoreCase));
                        variable.Name = this.Name.Text;
                        variable.Alias = String.IsNullOrEmpty(this.Alias.Text) ? this.Name.Text : this.Alias.Text;
                        variable.Type = System.Type.GetType(VariableTypes.SelectedValue);
                        variable.IsGlobal = true;
                        variable.IsVisible = VisibleCheckbox.Checked;
                        // Size is cleared first and set again only for the string type with a
                        // number in the box; e.g. a string variable with Size 100 switched to
                        // another type keeps no Size.
                        variable.Size = null;
                        if (VariableTypes.SelectedValue == TypeString && this.StringLength.Value.HasValue)
                            variable.Size = (int?)StringLength.Value;

                        ctx.SubmitChanges();
                    }

                    // Response.Redirect with endResponse true raises ThreadAbortException, which
                    // the empty catch absorbs; any other exception goes to the UI service's error
                    // display.
                    this.RedirectDataViewPage();
                }
                catch (ThreadAbortException) { /* Redirect */ }
                catch (Exception ex)
                {
                    this.GetService<IUIService>().ShowError(ex);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The data view page is set on every render; labels and title are filled only on the
            // first GET, before the base pre-render runs.
            Master.DataViewPageName = @"../Variables/Tables/VariablesManagement.aspx";

            if (!IsPostBack)
            {
                this.SetLabels();
                this.SetTitles();
            }

            base.OnPreRender(e);
        }

        protected override void RedirectDataViewPage()
        {
            // QueryPath is URL-encoded into the query string, and endResponse true ends this
            // request here.
            Response.Redirect(@"~/Web/UI/Variables/Tables/VariablesManagement.aspx?queryPath=" + Encoder.UrlEncode(QueryPath), true);
        }

        protected void OnNameUniqueServerValidate(object source, ServerValidateEventArgs args)
        {
            // Starts valid, so a definition that is not a GlobalWorkflowVariableDefinition or has
            // no Items lets the name pass.
            args.IsValid = true;

            GlobalWorkflowVariableDefinition globalWorkFlowDefinition = (DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition);
            if (globalWorkFlowDefinition != null && globalWorkFlowDefinition.Items != null)
            {
                // Skips the variable being edited, so keeping its own name, or changing only its
                // case, passes, while taking any other variable's name fails.
                args.IsValid = !globalWorkFlowDefinition.Items.Any(
                    gv => (gv != Variable) &&
                        String.Equals(gv.Name, args.Value, StringComparison.OrdinalIgnoreCase)
                );
            }  
        }

        protected void OnUsingMaxLengthCheckedChanged(object sender, EventArgs e)
        {
            this.SetStringSizeTextBoxSetting();
        }
        
        private void SetStringSizeTextBoxSetting()
        {
            // The length box and its required validator are enabled only while max length is
            // unchecked; checking the box clears the text, and unchecking it with an empty box
            // restores 255.
            this.StringLength.Enabled = this.StringSizeRequired.Enabled = !(this.UsingMaxLength.Checked);
            if (this.UsingMaxLength.Checked)
            {
                this.StringLength.Text = String.Empty;
            }
            else if (this.StringLength.Text == String.Empty)
            {
                this.SetDefaultStingSize();
            }
        }
        
        protected void OnVariableTypesSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.SetStringSizePanelSettings();
        }

        private void SetStringSizePanelSettings()
        {
            // The panel is shown and synced for System.String; for other types it is hidden and
            // reset to 255, unchecked.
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
        public new TableUpdatePage Master
        {
            get
            {
                // Hides the inherited Master to return the update page type; a master page of
                // another type throws InvalidCastException.
                return (TableUpdatePage)Page.Master;
            }
        }

        #endregion
}
}
