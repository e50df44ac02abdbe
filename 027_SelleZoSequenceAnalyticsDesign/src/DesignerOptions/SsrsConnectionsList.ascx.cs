/*
 * Shows the SSRS connections in a list box sorted by name. The connection selected when the list
 * is first rendered is marked as the default and cannot be removed. Add and Edit open the
 * connection wizard, whose result goes into a hidden field; the postback then rebinds the list and
 * selects that Id. Remove deletes the selected connection and moves the selection to a neighbor.
 * The selected and default Ids are kept in ViewState across postbacks.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Design.DesignerOptions;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SsrsConnectionsList : SequenceUserControl
	{
        protected HiddenField NewSsrsConnectionHiddenField;
        protected System.Web.UI.WebControls.Label SsrsConnectionsLabel;
        protected System.Web.UI.WebControls.ListBox SsrsConnectionsListBox;
        protected RequiredFieldValidator SsrsConnectionRequired;
        protected Button AddConnectionButton;
        protected Button EditConnectionButton;
        protected Button RemoveConnectionButton;

        internal Guid SelectedConnectionId
        {
            get { return ViewState.Get<Guid>("SelectedConnectionName"); }
            set { ViewState.Set("SelectedConnectionName", value); }
        }

        internal SsrsConnectionDefinition SelectedConnection
        {
            get
            {
                var id = SelectedConnectionId;
                // Looks the connection up again on each read; Guid.Empty gives null.
                return (id != Guid.Empty) ? SsrsConnectionDefinition.GetConnection(id, this) : null;
            }
        }

        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        private Guid DefaultConnectionId
        {
            get { return ViewState.Get<Guid>("DefaultConnectionName"); }
            set { ViewState.Set("DefaultConnectionName", value); }
        }

        protected override void OnLoad(EventArgs e)
        {
            SsrsConnectionsListBox.SelectedIndexChanged += new EventHandler(OnSsrsConnectionsListBoxSelectedIndexChanged);
            AddConnectionButton.Click += new EventHandler(OnAddConnectionButtonClick);
            EditConnectionButton.Click += new EventHandler(OnEditConnectionButtonClick);
            RemoveConnectionButton.Click += new EventHandler(OnRemoveConnectionButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

            this.RegisterControlOnClient(SsrsConnectionsListBox);
            this.RegisterControlOnClient(NewSsrsConnectionHiddenField);

            if (!Initialized)
            {
                // An Id set by the hosting page before the first render becomes the default, and
                // that entry's Remove button stays disabled.
                if (SelectedConnectionId != Guid.Empty)
                {
                    DefaultConnectionId = SelectedConnectionId;
                }

                BindConnections();

                if (SsrsConnectionsListBox.Items.Count > 0)
                {
                    // If no bound item matched the stored Id, the first connection is selected.
                    if (SsrsConnectionsListBox.SelectedIndex == -1)
                    {
                        SsrsConnectionsListBox.SelectedIndex = 0;
                    }

                    OnSsrsConnectionsListBoxSelectedIndexChanged(SsrsConnectionsListBox, EventArgs.Empty);
                }

                var options = new SsrsConnectionWizardOptions(this);
                options.ClientValueControl = "NewSsrsConnectionHiddenField";
                // The Add dialog gets IsNew, so the wizard creates a new connection instead of
                // loading one.
                options.IsNew = true;
                AddConnectionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);

                Initialized = true;
            }

            // Checked on every render, so Edit and Remove are disabled whenever nothing is
            // selected.
            if (SsrsConnectionsListBox.SelectedIndex == -1)
            {
                EditConnectionButton.Enabled = false;
                RemoveConnectionButton.Enabled = false;
            }
        }

        protected void OnAddConnectionButtonClick(object sender, EventArgs e)
        {
            OnRefresh(NewSsrsConnectionHiddenField.Value);
        }

        protected void OnEditConnectionButtonClick(object sender, EventArgs e)
        {
            // The hidden field holds the selected Id before the dialog opens, so the edited item
            // is selected again after the rebind.
            OnRefresh(NewSsrsConnectionHiddenField.Value);
        }

        protected void OnRemoveConnectionButtonClick(object sender, EventArgs e)
        {
            string value = SsrsConnectionsListBox.SelectedValue;

            if (!string.IsNullOrEmpty(value))
            {
                int index = SsrsConnectionsListBox.SelectedIndex;
                SsrsConnectionDefinition.RemoveConnection(new Guid(value), this);

                // Index is read before the rebind, so Count still includes the removed item;
                // removing index 2 selects 1, removing index 0 of three selects 0, and removing
                // the only item leaves -1.
                index--;
                if (index == -1 && SsrsConnectionsListBox.Items.Count > 1)
                {
                    index = 0;
                }

                BindConnections();
                SsrsConnectionsListBox.SelectedIndex = index;
                OnSsrsConnectionsListBoxSelectedIndexChanged(SsrsConnectionsListBox, EventArgs.Empty);
            }
        }

        protected void OnSsrsConnectionsListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            string newValue = SsrsConnectionsListBox.SelectedValue;

            if (!string.IsNullOrEmpty(newValue))
            {
                if (new Guid(newValue) == DefaultConnectionId)
                {
                    RemoveConnectionButton.Enabled = false;
                }
                else
                {
                    RemoveConnectionButton.Enabled = true;
                }

                EditConnectionButton.Enabled = true;
                // Seeds the hidden field with the current Id, which the Edit dialog's options name
                // as their client value control.
                NewSsrsConnectionHiddenField.Value = newValue;

                var options = new SsrsConnectionWizardOptions(this);
                options.ClientValueControl = "NewSsrsConnectionHiddenField";
                // These options have no IsNew flag, so the wizard opens in edit mode.
                EditConnectionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);

                var connection = SsrsConnectionDefinition.GetConnection(new Guid(newValue), this);
                if (connection != null)
                {
                    if (SelectedConnectionId != connection.Id)
                    {
                        SelectedConnectionId = connection.Id;
                    }
                }
            }
        }

        private void BindConnections()
        {
            var selectedConnectionId = this.SelectedConnectionId;
            SsrsConnectionsListBox.Items.Clear();

            foreach (var connection in SsrsConnectionDefinition.GetConnections(this).OrderBy(c => c.Name))
            {
                var item = new ListItem(connection.Name, connection.Id.ToString());
                SsrsConnectionsListBox.Items.Add(item);

                if (connection.Id == selectedConnectionId)
                {
                    // Restores the selection by Id, because Items.Clear dropped the previous one.
                    item.Selected = true;
                }

                if (connection.Id == DefaultConnectionId)
                {
                    // Only the display text is marked; the item value stays the plain Id.
                    item.Text += " (Default)";
                }
            }
        }

        private void OnRefresh(string selectedValue)
        {
            BindConnections();

            if (SsrsConnectionsListBox.Items.Count > 0 &&
                !string.IsNullOrEmpty(selectedValue) && 
                SsrsConnectionsListBox.TrySetSelectedValue(selectedValue))
            {
                // Reruns the selection logic only when the returned Id matched a bound item.
                OnSsrsConnectionsListBoxSelectedIndexChanged(SsrsConnectionsListBox, EventArgs.Empty);
            }
        }
    }
}
