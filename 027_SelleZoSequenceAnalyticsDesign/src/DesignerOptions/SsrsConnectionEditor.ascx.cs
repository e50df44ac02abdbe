/*
 * Lets a user edit one SSRS connection definition: its name, URL, data source name, credential
 * type and credential name. ViewState keeps the connection Id, the IsNew flag and whether the
 * fields were filled, and the Connection object is loaded again from that Id on each request.
 * OnPreRender fills the controls once. Save, which runs only after the page validates, copies them
 * back and either adds the connection or updates it. A credential name comes from a modal dialog
 * that writes into a hidden field, and the button's postback copies it into the text box.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Design.DesignerOptions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SsrsConnectionEditor : SequenceUserControl
    {
        /// <summary>
        /// Not kept between requests; the Connection getter rebuilds it from the Id in ViewState.
        /// </summary>
        private SsrsConnectionDefinition connection;

        protected TextBox SsrsConnectionNameTextBox;
        protected CustomValidator SsrsConnectionNameValidator;
        protected RequiredFieldValidator SsrsConnectionNamteRequiredValidator;
        protected TextBox SsrsUrlTextBox;
        protected RequiredFieldValidator SsrsUrlRequiredValidator;
        protected TextBox DataSourceNameTextBox;
        protected RequiredFieldValidator DataSourceNameRequiredValidator;
        protected DropDownList CredentialTypeDropDownList;
        protected TextBox CredentialNameTextBox;
        protected HiddenField CredentialNameHidden;
        protected CustomValidator CredentialNameValidator;
        protected CustomValidator CredentialNameLengthValidator;
        protected Button CredentialNameButton;

        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }

        public SsrsConnectionDefinition Connection
        {
            get
            {
                if (connection == null && ConnectionId != Guid.Empty)
                {
                    // Works on the result of Clone rather than the object GetConnection returns,
                    // so edits reach the stored definition only through AddConnection or
                    // UpdateConnection in Save.
                    connection = (SsrsConnectionDefinition)SsrsConnectionDefinition.GetConnection(ConnectionId, this).Clone();
                }
                return connection;
            }
            set
            {
                connection = value;
                // Persisting the Id is what lets later postbacks reload the same connection
                // through the getter.
                ConnectionId = connection != null ? value.Id : Guid.Empty;
            }
        }

        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        private Guid ConnectionId
        {

            get { return ViewState.Get<Guid>("ConnectionId"); }
            set { ViewState.Set("ConnectionId", value); }
        }

        internal void Save()
        {
            // An invalid page makes Save return without touching any definition.
            if (!this.Page.IsValid)
            {
                return;
            }

            SsrsConnectionDefinition connection = null;
            if (IsNew)
            {
                connection = SsrsConnectionDefinition.CreateConnection();
            }
            else
            {
                connection = this.Connection;
            }

            connection.Name = SsrsConnectionNameTextBox.Text;
            connection.Url = SsrsUrlTextBox.Text;
            // The dropdown is bound from Enum.GetValues, so its values are CredentialType member
            // names that Enum.Parse accepts.
            connection.CredentialType =(CredentialType)Enum.Parse(typeof(CredentialType), CredentialTypeDropDownList.SelectedValue);
            connection.CredentialName = CredentialNameTextBox.Text;
            connection.DataSourceName = DataSourceNameTextBox.Text;            

            if (IsNew)
            {
                SsrsConnectionDefinition.AddConnection(connection, this);
                // Clearing the flag makes a second Save on the same control update the added
                // connection instead of adding a duplicate.
                IsNew = false;
            }
            else
            {
                SsrsConnectionDefinition.UpdateConnection(connection, this);
            }

            // Stores the new Id in ViewState, so the hosting wizard can read Connection.Id after
            // saving.
            this.Connection = connection;
        }


        protected override void OnLoad(EventArgs e)
        {
            CredentialTypeDropDownList.SelectedIndexChanged += OnCredentialTypeDropDownListSelectedIndexChanged;
            CredentialNameButton.Click += OnCredentialNameButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(CredentialTypeDropDownList);
            this.RegisterControlOnClient(CredentialNameTextBox);
            this.RegisterControlOnClient(CredentialNameButton);
            this.RegisterControlOnClient(CredentialNameHidden);

            // The dialog writes its choice into CredentialNameHidden; the button's server click
            // then copies that value into the text box.
            CredentialNameButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(
                new RunAsListWizardOptions(this) { ClientValueControl = "CredentialNameHidden" });

            // Filling only on the first render keeps the user's posted-back edits from being
            // overwritten.
            if (!Initialized)
            {
                BindCredentialTypeDropDownList();

                if (Connection != null)
                {
                    SsrsUrlTextBox.Text = Connection.Url;
                    SsrsConnectionNameTextBox.Text = Connection.Name;
                    DataSourceNameTextBox.Text = Connection.DataSourceName;

                    // With CredentialType.None, the dropdown stays on whichever item is first
                    // after binding, and the credential name is not loaded.
                    if (Connection.CredentialType != CredentialType.None)
                    {
                        CredentialTypeDropDownList.TrySetSelectedValue(connection.CredentialType.ToString());
                        this.CredentialNameHidden.Value = Connection.CredentialName;
                        this.CredentialNameTextBox.Text = Connection.CredentialName;
                    }
                }
                // Runs the selection handler so the button state and name fields match the
                // selected type; a loaded type other than "Store" clears the credential name that
                // was just filled in.
                OnCredentialTypeDropDownListSelectedIndexChanged(CredentialTypeDropDownList, EventArgs.Empty);

                Initialized = true;
            }
        }

        protected void OnCredentialNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            // A credential name is required only for the "Store" type; any other type passes.
            if (CredentialTypeDropDownList.SelectedValue == "Store")
            {
                args.IsValid = CredentialNameTextBox.Text.Length > 0;
            }
        }

        protected void OnSsrsConnectionNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            if (IsNew)
            {
                // Compares names ignoring case, so "sales" is rejected when "Sales" already
                // exists.
                args.IsValid = !SsrsConnectionDefinition.GetConnections(this).Any(c =>
                    string.Compare(c.Name, args.Value, ignoreCase: true) == 0);
            }
            else
            {
                var connectionId = this.ConnectionId;
                var connectionName = args.Value;
                // Leaves out the connection's own Id, so saving an edit under its current name
                // still passes.
                args.IsValid = !SsrsConnectionDefinition.GetConnections(this).Any(c =>
                    c.Id != connectionId && string.Compare(connectionName, c.Name, ignoreCase: true) == 0);
            }
        }

        protected void OnCredentialNameLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            if (CredentialTypeDropDownList.SelectedValue == "Store")
            {
                args.IsValid = CredentialNameTextBox.Text.Length <= CredentialNameTextBox.MaxLength;
            }
        }
        private void BindCredentialTypeDropDownList()
        {
            CredentialTypeDropDownList.Items.Clear();
            CredentialTypeDropDownList.DataSource = Enum.GetValues(typeof(CredentialType));
            CredentialTypeDropDownList.DataBind();           
        }

        private void OnCredentialNameButtonClick(object sender, EventArgs e)
        {
            CredentialNameTextBox.Text = CredentialNameHidden.Value;
        }

        private void OnCredentialTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Types other than "Store" take no credential name, so both name fields are emptied
            // and the picker is disabled.
            if (CredentialTypeDropDownList.SelectedValue != "Store")
            {
                CredentialNameTextBox.Text = string.Empty;
                CredentialNameHidden.Value = string.Empty;
                CredentialNameButton.Enabled = false;
            }
            else
            {                
                CredentialNameButton.Enabled = true;
            }
        }
    }
}
