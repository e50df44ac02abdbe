/*
 * Lists the stored SharePoint connections sorted by name, marks the default one, and lets the user
 * add, edit or remove entries. The selected connection id lives in view state. The default is
 * fixed from whatever id was selected before the first render, and that item cannot be removed.
 * Add and Edit open the connection wizard as a modal dialog tied to SharepointConnectionIdHidden;
 * after the postback both handlers rebind the list and reselect the id found in that hidden field.
 * Selection changes keep the Edit and Remove buttons, the hidden field and SelectedConnectionId in
 * step.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Security;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionsList : SequenceUserControl
	{
		#region Properties
		internal Guid SelectedConnectionId
		{
			get { return this.ViewState.Get<Guid>("SelectedConnectionId"); }
			set { this.ViewState.Set("SelectedConnectionId", value); }
		}
		/// <summary>
		/// Reads the definition afresh from the store on every access; null when nothing has been
		/// selected.
		/// </summary>
		internal SharepointConnectionDefinition SelectedConnection
		{
			get
			{
				Guid connectionId = this.SelectedConnectionId;

				return connectionId != Guid.Empty ?
					SharepointConnectionDefinition.GetConnection(connectionId, this) :
					null;
			}
		}
		bool Initialized
		{
			get { return this.ViewState.Get<bool>("Initialized"); }
			set { this.ViewState.Set("Initialized", value); }
		}
		/// <summary>
		/// Set once during first initialization and never changed afterwards, so the default label
		/// and the removal lock stay on the same connection while the user changes selection.
		/// </summary>
		Guid DefaultConnectionId
		{
			get { return this.ViewState.Get<Guid>("DefaultConnectionId"); }
			set { this.ViewState.Set("DefaultConnectionId", value); }
		}
		#endregion

		#region Protected Methods
		protected override void OnLoad(EventArgs e)
		{
			this.SharepointConnectionsListBox.SelectedIndexChanged += OnSharepointConnectionsListBoxSelectedIndexChanged;
			this.AddConnectionButton.Click += OnAddConnectionButtonClick;
			this.EditConnectionButton.Click += OnEditConnectionButtonClick;
			this.RemoveConnectionButton.Click += OnRemoveConnectionButtonClick;
		}
		protected override void OnPreRender(EventArgs e)
		{
            this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);
            this.RegisterControlOnClient(this.SharepointConnectionsListBox);
            this.RegisterControlOnClient(this.SharepointConnectionIdHidden);

            if (!this.Initialized)
			{
				// The manager page sets SelectedConnectionId before this runs when it was opened
				// with an id, and that id becomes the default.
				if (this.SelectedConnectionId != Guid.Empty)
				{
					this.DefaultConnectionId = SelectedConnectionId;
				}

				BindConnections();

				if (this.SharepointConnectionsListBox.Items.Count > 0)
				{
					// With no preselected id, or one not in the list, the first item by name is
					// selected.
					if (this.SharepointConnectionsListBox.SelectedIndex == -1)
					{
						this.SharepointConnectionsListBox.SelectedIndex = 0;
					}

					// Called directly so the buttons, the hidden field and the edit dialog link
					// are set up without a real selection event.
					OnSharepointConnectionsListBoxSelectedIndexChanged(this.SharepointConnectionsListBox, EventArgs.Empty);
				}

				SharepointConnectionWizardOptions options = new SharepointConnectionWizardOptions(this);

				options.ClientValueControl = "SharepointConnectionIdHidden";
				// Marks the dialog URL as new; the edit options built in the selection handler
				// leave this off, so the wizard loads an existing connection instead.
				options.IsNew = true;

				this.AddConnectionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);

				this.Initialized = true;
			}

			// Checked on every render so the buttons stay disabled whenever the list has no
			// selection, such as after the last item is removed.
			if (this.SharepointConnectionsListBox.SelectedIndex == -1)
			{
				this.RemoveConnectionButton.Enabled = false;
				this.EditConnectionButton.Enabled = false;
			}
		}
		#endregion

		#region Private Methods
		private void BindConnections()
		{
			// Captured before clearing because the selection is restored from the stored id, not
			// from the old items.
			Guid selectedConnectionId = this.SelectedConnectionId;

			this.SharepointConnectionsListBox.Items.Clear();

			foreach (SharepointConnectionDefinition connection in
				SharepointConnectionDefinition.GetConnections(this).OrderBy(c => c.Name))
			{
				ListItem item = new ListItem(connection.Name, connection.Id.ToString());

				this.SharepointConnectionsListBox.Items.Add(item);

				if (selectedConnectionId == connection.Id)
				{
					item.Selected = true;
				}
				if (connection.Id == DefaultConnectionId)
				{
					// Only the display text gets the suffix; the item value stays the bare Id, so
					// selecting by value still works.
					item.Text += " (Default)";
				}
			}
		}
		#endregion

		#region Private Event Handlers
		private void OnRemoveConnectionButtonClick(object sender, EventArgs e)
		{
            string connectionId = this.SharepointConnectionsListBox.SelectedValue;

            if (!string.IsNullOrEmpty(connectionId))
            {
                int selectedIndex = this.SharepointConnectionsListBox.SelectedIndex;

                SharepointConnectionDefinition.RemoveConnection(new Guid(connectionId), this);

                // Select lower index item after removal.
                selectedIndex--;

                // Items.Count here still includes the removed item: removing index 0 of three
                // gives -1 and then 0, while removing the only item leaves -1 and no selection.
                if (selectedIndex == -1 && this.SharepointConnectionsListBox.Items.Count > 1)
                {
                    selectedIndex = 0;
                }

                // Rebind new results.
                this.BindConnections();
                // Applied after rebinding, since BindConnections clears the items and would drop
                // any earlier selection.
                this.SharepointConnectionsListBox.SelectedIndex = selectedIndex;

                // Refresh buttons after removal.
                OnSharepointConnectionsListBoxSelectedIndexChanged(this.SharepointConnectionsListBox, EventArgs.Empty);
            }
        }
		private void OnEditConnectionButtonClick(object sender, EventArgs e)
		{
            // Rebinds so changes made in the dialog show, then reselects the id held in the hidden
            // field.
            OnRefresh(this.SharepointConnectionIdHidden.Value);
        }
		private void OnAddConnectionButtonClick(object sender, EventArgs e)
		{
            OnRefresh(this.SharepointConnectionIdHidden.Value);
        }
		private void OnSharepointConnectionsListBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			string connectionId = this.SharepointConnectionsListBox.SelectedValue;

			if (!string.IsNullOrEmpty(connectionId))
			{
				Guid connectionGuid = new Guid(connectionId);

                // The default connection can be edited but not removed.
                if (connectionGuid == this.DefaultConnectionId)
                {
                    this.RemoveConnectionButton.Enabled = false;
                }
                else
                {
                    this.RemoveConnectionButton.Enabled = true;
                }

				this.EditConnectionButton.Enabled = true;
                this.SharepointConnectionIdHidden.Value = connectionId;

                SharepointConnectionWizardOptions options = new SharepointConnectionWizardOptions(this);
				options.ClientValueControl = "SharepointConnectionIdHidden";

				// Rebuilt for each selection; without IsNew the wizard opens in edit mode.
				this.EditConnectionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);

				SharepointConnectionDefinition definition =
					SharepointConnectionDefinition.GetConnection(connectionGuid, this);

				// Updates the stored selection only when the definition still exists in the store.
				if (definition != null && this.SelectedConnectionId != definition.Id)
				{
					this.SelectedConnectionId = definition.Id;
				}
			}
		}
		#endregion
		void OnRefresh(string selectedValue)
		{
			this.BindConnections();

			// Short-circuits: TrySetSelectedValue is tried only when there are items and a
			// non-empty value, and the selection handler runs only when that value matched an
			// item.
			if (SharepointConnectionsListBox.Items.Count > 0 &&
				!string.IsNullOrEmpty(selectedValue) &&
				this.SharepointConnectionsListBox.TrySetSelectedValue(selectedValue))
			{
				OnSharepointConnectionsListBoxSelectedIndexChanged(this.SharepointConnectionsListBox, EventArgs.Empty);
			}
		}
	}
}
