/*
 * Edits one SharePoint connection definition inside the connection wizard. On the first render it
 * fills the text boxes, checkbox and credential drop-down from the connection. On save it copies
 * them back into either a newly created definition or the loaded one, then adds or updates it. The
 * hosting page sets IsNew or Connection before this control's PreRender runs. Only the connection
 * id, the IsNew flag and an Initialized flag persist in view state, so the definition itself is
 * reloaded and cloned after each postback. The credential name can be edited, and is validated,
 * only when the credential type is Store.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionEditor : SequenceUserControl
	{
		#region Fields
		/// <summary>
		/// Cached copy for the current request only; it is not kept in view state, so Connection
		/// rebuilds it from ConnectionId after a postback.
		/// </summary>
		SharepointConnectionDefinition connection;
		#endregion

		#region Properties
		public bool IsNew
		{
			get { return this.ViewState.Get<bool>("IsNew"); }
			set { this.ViewState.Set("IsNew", value); }
		}
		bool Initialized
		{
			get { return this.ViewState.Get<bool>("Initialized"); }
			set { this.ViewState.Set("Initialized", value); }
		}
		Guid ConnectionId
		{
			get { return this.ViewState.Get<Guid>("ConnectionId"); }
			set { this.ViewState.Set("ConnectionId", value); }
		}
		/// <summary>
		/// Loads lazily: when no copy is cached and ConnectionId is not Guid.Empty, it fetches the
		/// stored definition and clones it, so field edits go to the copy until Save stores it. The
		/// setter records the id (Guid.Empty for null) so the same connection can be reloaded on
		/// later requests.
		/// </summary>
		public SharepointConnectionDefinition Connection
		{
			get
			{
				if (this.connection == null) 
				{
					if (this.ConnectionId != Guid.Empty)
					{
						this.connection = (SharepointConnectionDefinition)SharepointConnectionDefinition.GetConnection(this.ConnectionId, this).Clone();
					}
				}

				return this.connection;
			}
			set 
			{
				this.connection = value;
				this.ConnectionId = this.connection != null ? value.Id : Guid.Empty;
			}
		}
		#endregion

		#region Protected Methods
		protected override void OnLoad(EventArgs e)
		{
            CredentialTypeDropDownList.SelectedIndexChanged += OnCredentialTypeDropDownListSelectedIndexChanged;
            CredentialNameButton.Click += OnCredentialNameButtonClick;
        }
		protected override void OnPreRender(EventArgs e)
		{
            this.RegisterControlOnClient(this.CredentialTypeDropDownList);
            this.RegisterControlOnClient(this.CredentialNameTextBox);
            this.RegisterControlOnClient(this.CredentialNameButton);
            this.RegisterControlOnClient(this.CredentialNameHidden);

            // The credential picker dialog is pointed at CredentialNameHidden, whose value
            // OnCredentialNameButtonClick then copies into the text box.
            this.CredentialNameButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(new RunAsListWizardOptions(this) { ClientValueControl = "CredentialNameHidden" });

            // Guarded by the view-state flag so the form is filled only once; on postbacks the
            // posted user input is kept instead of being overwritten from the stored connection.
            if (!this.Initialized)
            {
               
                // Must run before TrySetSelectedValue below, since the drop-down has no items to
                // select until the enum values are bound.
                this.BindCredentialTypeDropDownList();

                if (this.Connection != null)
                {
                    this.SharepointConnectionUrlTextBox.Text = this.Connection.Url;
                    this.SharepointConnectionNameTextBox.Text = this.Connection.Name;
                    this.SharepointConnectionListNameTextBox.Text = this.Connection.List;
                    this.SharepointConnectionRemoteCheckbox.Checked = connection.Remote;
                    // For CredentialType.None the drop-down keeps whatever item binding left
                    // selected, and no credential name is written.
                    if (this.Connection.CredentialType != CredentialType.None)
                    {
                        this.CredentialTypeDropDownList.TrySetSelectedValue(this.Connection.CredentialType.ToString());
                        this.CredentialNameTextBox.Text = this.Connection.CredentialName;
                    }
                    

                    // Applies the enable/disable rule for the loaded credential type; for any type
                    // other than Store this also clears the name just written.
                    OnCredentialTypeDropDownListSelectedIndexChanged(this.CredentialTypeDropDownList, EventArgs.Empty);
                }

                this.Initialized = true;
            }
        }
		#endregion

		#region Internal Methods
		internal void Save()
		{
			// Nothing is stored while any validator, including the server-side name checks below,
			// has failed.
			if (!this.Page.IsValid)
			{	
				return;
			}

			SharepointConnectionDefinition definition = null;

			if (this.IsNew) 
			{
				definition = SharepointConnectionDefinition.CreateConnection();
			}
			else 
			{
				definition = this.Connection;
			}

			definition.Name = this.SharepointConnectionNameTextBox.Text;
            definition.Url = this.SharepointConnectionUrlTextBox.Text;
            definition.List = this.SharepointConnectionListNameTextBox.Text;
            // The drop-down items come from Enum.GetValues, so the selected value is an enum
            // member name that Enum.Parse maps back.
            definition.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), this.CredentialTypeDropDownList.SelectedValue);
			definition.CredentialName = this.CredentialNameTextBox.Text;
			definition.Remote = this.SharepointConnectionRemoteCheckbox.Checked;

			if (this.IsNew)
			{
				SharepointConnectionDefinition.AddConnection(definition, this);
			}
			else 
			{
				SharepointConnectionDefinition.UpdateConnection(definition, this);
			}

			// Keeps the saved definition so the wizard can read its Id right after saving; for a
			// new connection this field is the only place that id is held in this request.
			this.connection = definition;
		}
		#endregion

		#region Protected Methods
        protected void OnSharepointConnectionNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.IsNew)
            {
                // Name uniqueness is case-insensitive: with an existing connection named Sales, a
                // new one named sales fails.
                args.IsValid = !SharepointConnectionDefinition.GetConnections(this).Any(c => string.Compare(c.Name, args.Value, true) == 0);
            }
            else
            {
                var id = this.ConnectionId;
                var connectionName = args.Value;
                // When editing, the connection's own id is excluded, so keeping or re-casing its
                // current name still passes.
                args.IsValid = !SharepointConnectionDefinition.GetConnections(this).Any(c => c.Id != id && string.Compare(connectionName, c.Name, true) == 0);
            }
        }
        protected void OnCredentialNameLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // Validate Credential name only when the CredentialType is set to Store. 
            args.IsValid = true;
            if (CredentialTypeDropDownList.SelectedValue == "Store")
            {
                // The limit comes from the text box's MaxLength, so the check follows the markup.
                args.IsValid = args.Value.Length <= this.CredentialNameTextBox.MaxLength;
            }
        }

        protected void OnCrednetialNameValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // Validate Credential name only when the CredentialType is set to Store. 
            args.IsValid = true;
            if (this.CredentialTypeDropDownList.SelectedValue == "Store")
            {
                args.IsValid = this.CredentialNameTextBox.Text.Length > 0;
            }
        }
		#endregion

		#region Private Methods
		/// <summary>
		/// Only Store uses a named credential; other types clear and lock the name box and the
		/// picker button, so Save writes an empty CredentialName for them.
		/// </summary>
		private void OnCredentialTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
            if (this.CredentialTypeDropDownList.SelectedValue != "Store")
            {
                this.CredentialNameTextBox.Text = string.Empty;
                this.CredentialNameTextBox.Enabled = false;
                this.CredentialNameButton.Enabled = false;
            }
            else
            {
                this.CredentialNameButton.Enabled = true;
                this.CredentialNameTextBox.Enabled = true;
            }
		}
        private void OnCredentialNameButtonClick(object sender, EventArgs e)
        {
            this.CredentialNameTextBox.Text = this.CredentialNameHidden.Value;
        }
		/// <summary>
		/// Clears first so rebinding cannot duplicate items.
		/// </summary>
		private void BindCredentialTypeDropDownList()
		{
            this.CredentialTypeDropDownList.Items.Clear();
            this.CredentialTypeDropDownList.DataSource = Enum.GetValues(typeof(CredentialType));
            this.CredentialTypeDropDownList.DataBind();
        }
		#endregion
	}
}
