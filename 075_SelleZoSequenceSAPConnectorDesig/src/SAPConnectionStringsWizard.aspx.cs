/*
 * A dialog page that lists all stored connection definitions, shows a masked connection string for
 * the selected one, and lets the user add, edit or remove definitions. Add and Edit open the
 * single connection wizard as a modal dialog from client script and then post back. The handlers
 * rebind the list and restore a selection by Id, and Add first picks up the new Id from a hidden
 * field. OK returns the selected definition's name to the opener and ends the response. Edit and
 * Remove, and Add, are disabled when the user has only read permission.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    // using SelleZo.Sequence.SAPConnector.Definitions; (no such namespace: it would hide the Definitions model class)
    using SelleZo.Sequence.Web.Utility;

    public partial class SAPConnectionStringsWizard : SystemDefinitionObjectPage<SAPConnectionDefinition>
    {
        private SAPConnectionStringWizardOptions options;

        public override Guid SystemTableId
        {
            get { return SAPConnectionDefinition.TableDataSourceGuid; }
        }

        private WizardTemplatedPage WizardPage 
        { 
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        private ListBox ConnectionStringsDropDownList
        {
            get { return WizardPage.FindControl<ListBox>("ConnectionStringsDropDownList"); }
        }

        private TextBox ConnectionStringTextBox
        {
            get { return WizardPage.FindControl<TextBox>("ConnectionStringTextBox"); }
        }

        private Button AddButton
        {
            get { return WizardPage.FindControl<Button>("AddButton"); }
        }

        private Button EditButton
        {
            get { return WizardPage.FindControl<Button>("EditButton"); }
        }

        private Button RemoveButton
        {
            get { return WizardPage.FindControl<Button>("RemoveButton"); }
        }

        private HiddenField NewConnectionHiddenField
        {
            get { return WizardPage.FindControl<HiddenField>("NewConnectionHiddenField"); }
        }

        private SAPConnectionStringWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SAPConnectionStringWizardOptions(this, Page.Request.Url.Query);
                }

                return options;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.WizardForm.OkButtonClick += this.OnOkButtonClick;
            
            this.AddButton.Click += this.OnAddButtonClick;
            this.EditButton.Click += this.OnEditButtonClick;
            this.RemoveButton.Click += this.OnRemoveButtonClick;
        }

        /// <summary>
        /// These controls are registered on the client so the startup script and the dialog
        /// callbacks can reach them by name.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            var connectionStringsDropDownList = this.ConnectionStringsDropDownList;

            this.RegisterControlOnClient(connectionStringsDropDownList);
            this.RegisterControlOnClient(WizardPage.FindControl<Button>("Ok"));
            this.RegisterControlOnClient(this.NewConnectionHiddenField);

            ScriptManager.RegisterStartupScript(this.Page, typeof(Control), "InitConnectionStringsDropDownList", "OnConnectionStringsDropDownListInit();", true);

            // Binding and preselection happen only on the first request. After that, the button
            // handlers rebind the list themselves.
            if (!Page.IsPostBack)
            {
                BindConnectionStrings(connectionStringsDropDownList);

                if (connectionStringsDropDownList.Items.Count > 0)
                {
                    var options = new SAPConnectionStringWizardOptions(this, Page.Request.Url.Query);

                    if (!string.IsNullOrEmpty(options.Value))
                    {
                        // The value passed in by the opener is matched against item text, which is
                        // the definition name, not the Id.
                        connectionStringsDropDownList.TrySetSelectedValueByText(options.Value);
                    }

                    // If nothing matched, or no value was passed, the first item is selected
                    // whenever the list is not empty.
                    if (connectionStringsDropDownList.SelectedIndex == -1)
                    {
                        connectionStringsDropDownList.SelectedIndex = 0;
                    }
                }

                // Called directly so the buttons and the connection string box match the initial
                // selection.
                this.OnConnectionStringsDropDownListSelectedIndexChanged(connectionStringsDropDownList, EventArgs.Empty);

                if (this.PermissionAccess == Security.TablePermissionAccess.Read)
                {
                    this.AddButton.Enabled = false;
                }
                else
                {
                    var options = new SAPConnectionStringWizardOptions(this);
                    // The wizard's returned Id is stored in the hidden field, and returning true
                    // lets the click go on. A cancelled dialog returns undefined, and the click
                    // stops there.
                    options.ClientCallback = "function(val) { if (val != undefined) { NewConnectionHiddenField.value = val; return true; } return false; }";
                    options.IsNew = true;
                    this.AddButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
                }
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Returning false stops the postback, so Cancel only closes the window.
            WizardPage.FindControl<Button>("Cancel").OnClientClick = "window.close(); return false;";
            base.Render(writer);
        }

        protected void OnConnectionStringsDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedValue = ((ListBox)sender).SelectedValue;

            // Edit and Remove are enabled only for a user with more than read access, and only
            // while something is selected.
            if (this.PermissionAccess != Security.TablePermissionAccess.Read && !string.IsNullOrEmpty(selectedValue))
            {
                this.EditButton.Enabled = true;
                this.RemoveButton.Enabled = true;

                var options = new SAPConnectionStringWizardOptions(this);
                // Passing the list as the value control makes the edit dialog receive the selected
                // Id. The callback accepts any defined return value.
                options.ClientValueControl = "ConnectionStringsDropDownList";
                options.ClientCallback = "function(val) { return val != undefined; }";
                this.EditButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
            }
            else
            {
                this.EditButton.Enabled = false;
                this.RemoveButton.Enabled = false;
            }

            // With no selection the details box is cleared instead of showing a stale connection
            // string.
            if (string.IsNullOrEmpty(selectedValue))
            {
                this.ConnectionStringTextBox.Text = string.Empty;
            }
            else
            {
                string connString;

                try
                {
                    // The Id is looked up again, and the connection string is masked the same way
                    // as in the editor. Any exception from the lookup, the conversion or the
                    // formatting shows "n/a".
                    var conn = SAPConnectionDefinition.GetConnection(this, new Guid(selectedValue)).ToConnection();

                    connString = conn.ToFormatString();
                    connString = connString.Replace("\"{0}\"", conn.Username);
                    connString = connString.Replace("\"{1}\"", "...");
                }
                catch
                {
                    connString = "n/a";
                }

                this.ConnectionStringTextBox.Text = connString;
            }
        }

        /// <summary>
        /// Runs after the add dialog returns. The current selection is remembered before rebinding
        /// because DataBind resets it.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            ListBox connectionStringsDropDownList = ConnectionStringsDropDownList;
            HiddenField newConnectionHiddenField = NewConnectionHiddenField;

            string selectedValue = null;
            if (connectionStringsDropDownList.SelectedIndex != -1)
            {
                selectedValue = connectionStringsDropDownList.SelectedValue;
            }

            BindConnectionStrings(connectionStringsDropDownList);

            // An existing selection takes precedence. The new definition's Id from the hidden
            // field is used only when nothing was selected.
            if (string.IsNullOrEmpty(selectedValue))
            {
                selectedValue = newConnectionHiddenField.Value;
            }

            // The hidden field is cleared so a later postback does not reuse the same Id.
            newConnectionHiddenField.Value = string.Empty;

            if (selectedValue != null)
            {
                connectionStringsDropDownList.TrySetSelectedValue(selectedValue);
            }

            this.OnConnectionStringsDropDownListSelectedIndexChanged(connectionStringsDropDownList, EventArgs.Empty);
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            ListBox connectionStringsDropDownList = this.ConnectionStringsDropDownList;

            string selectedValue = null;
            if (connectionStringsDropDownList.SelectedIndex != -1)
            {
                selectedValue = connectionStringsDropDownList.SelectedValue;
            }

            // Rebinding picks up a renamed definition, and the earlier selection is restored by
            // Id, not by position.
            BindConnectionStrings(connectionStringsDropDownList);

            if (selectedValue != null)
            {
                connectionStringsDropDownList.TrySetSelectedValue(selectedValue);
            }

            this.OnConnectionStringsDropDownListSelectedIndexChanged(connectionStringsDropDownList, EventArgs.Empty);
        }

        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            ListBox connectionStringsDropDownList = ConnectionStringsDropDownList;

            string selectedValue = connectionStringsDropDownList.SelectedValue;

            if (!string.IsNullOrEmpty(selectedValue))
            {
                // The index and the item count are read from the list as bound before the delete.
                // For example, removing index 2 selects 1, and removing index 0 of 3 items gives
                // -1, which becomes 0.
                int oldSelectedIndex = connectionStringsDropDownList.SelectedIndex;

                base.DeleteSystemDefinitionObject(new Guid(selectedValue));

                int index = oldSelectedIndex - 1;

                if (index == -1 && connectionStringsDropDownList.Items.Count > 1)
                {
                    index = 0;
                }

                connectionStringsDropDownList.SelectedIndex = index;
                // Reuses the edit handler to rebind the list, restore the selection by value and
                // refresh the buttons and details.
                this.OnEditButtonClick(sender, e);
            }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // The definition name, not its Id, is returned, and an empty string is returned when
            // nothing is selected.
            string connectionString = ConnectionStringsDropDownList.SelectedIndex == -1 ? string.Empty : ConnectionStringsDropDownList.SelectedItem.Text;

            // A minimal page is written in place of the normal response. Its script hands the
            // value to the opener and closes the window, and Response.End stops the page from
            // rendering anything further.
            Page.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Page.Response.Write("window.returnValue=");
            Page.Response.Write(JsUtil.EncloseJsValueString(connectionString));
            Page.Response.Write(";\n");
            Page.Response.Write("window.close()\n");
            Page.Response.Write("\n//-->\n</script></head><body></body></html>");
            Page.Response.End();
        }

        private void BindConnectionStrings(ListBox connectionStringsDropDownList)
        {
            // Items are cleared before binding so the list holds only the current definitions,
            // with Id as each item's value and Name as its text.
            connectionStringsDropDownList.Items.Clear();
            connectionStringsDropDownList.DataSource = SAPConnectionDefinition.GetConnections(this);
            connectionStringsDropDownList.DataValueField = "Id";
            connectionStringsDropDownList.DataTextField = "Name";
            connectionStringsDropDownList.DataBind();
        }
    }
}
