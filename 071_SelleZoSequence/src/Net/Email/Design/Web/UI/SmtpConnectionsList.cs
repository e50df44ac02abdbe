/*
 * User control that lists SMTP connections by name in a list box, with Add, Edit, Remove and
 * Refresh buttons. The list is bound from the stored connections on the first prerender and
 * rebound after each button postback. The selection is carried across rebinds by the connection
 * name remembered in view state. Add and Edit open the connection wizard dialog on the client, and
 * the postback that follows rebinds the list and selects the added or edited connection. Remove is
 * disabled while the default connection is selected. Without write access, Add, Edit and Remove
 * are disabled.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionsList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>
    {
        private EntityDataModel dataModel;

        protected HiddenField NewConnectionHiddenField;
        protected ListBox ConnectionsDropDownList;
        protected Button AddButton;
        protected Button EditButton;
        protected Button RemoveButton;
        protected Button RefreshButton;

        /// <summary>
        /// Same id as SmtpConnectionEditor's.
        /// </summary>
        public override Guid SystemTableId
        {
            get
            {
                return new Guid("0543B2E9-3595-45C4-BC57-9F44CF11B22A");
            }
        }

        /// <summary>
        /// Id of the connection flagged Default, as found while binding; it reads as Guid.Empty
        /// until one is found.
        /// </summary>
        public Guid DefaultConnection
        {
            get
            {
                return ViewState.Get<Guid>("DefaultConnection", Guid.Empty);
            }
            set
            {
                ViewState.Set<Guid>("DefaultConnection", value);
            }
        }

        /// <summary>
        /// BindConnections reselects the list by this name after clearing it. SmtpConnectionsWizard
        /// seeds this name and reads it back on OK.
        /// </summary>
        public string SelectedConnectionName
        {
            get
            {
                return ViewState.Get<string>("SelectedConnectionName", string.Empty);
            }
            set
            {
                ViewState.Set<string>("SelectedConnectionName", value);
            }
        }

        public SmtpConnectionDefinition Definition
        {
            get
            {
                return ViewState.Get<SmtpConnectionDefinition>("Definition");
            }
            set
            {
                ViewState.Set<SmtpConnectionDefinition>("Definition", value);
            }
        }

        public bool Initialized
        {
            get
            {
                return ViewState.Get<bool>("Initialized");
            }
            set
            {
                ViewState.Set<bool>("Initialized", value);
            }
        }

        private EntityDataModel DataModel
        {
            get
            {
                if (dataModel == null)
                {
                    IEntityDataModelService service = GetService<IEntityDataModelService>();
                    dataModel = service.GetDataModel((EntityNamespace)"sys:Email");
                }

                return dataModel;
            }
        }

        /// <summary>
        /// Wired on every request so that the postback events of the buttons and of the list reach
        /// their handlers.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            AddButton.Click += OnAddButtonClick;
            EditButton.Click += OnEditButtonClick;
            RemoveButton.Click += OnRemoveButtonClick;
            RefreshButton.Click += OnRefreshButtonClick;
            ConnectionsDropDownList.SelectedIndexChanged += OnConnectionsDropDownListSelectedIndexChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            ListBox connectionsDropDownList = ConnectionsDropDownList;
            this.RegisterControlOnClient(connectionsDropDownList);
            this.RegisterControlOnClient(NewConnectionHiddenField);

            // Registered on every prerender; ScriptManager's registration also emits the script on
            // partial-page updates.
            ScriptManager.RegisterStartupScript(Page,
                                                typeof(Control),
                                                "AllowDblClick",
                                                "OnConnectionsDropDownListInit();",
                                                true);

            Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

            // Runs on the first prerender only: bind, make sure an item is selected, then let the
            // selection handler set the buttons and the remembered name. For example, with a
            // seeded name matching the third connection, index 2 stays selected. With no match,
            // SelectedIndex is -1 and the first item is taken.
            if (!Initialized)
            {
	            BindConnections(connectionsDropDownList);
                
                if (connectionsDropDownList.Items.Count > 0)
                {
                    if (connectionsDropDownList.SelectedIndex == -1)
                    {
                        connectionsDropDownList.SelectedIndex = 0;
                    }

                    OnConnectionsDropDownListSelectedIndexChanged(connectionsDropDownList, EventArgs.Empty);
                }
                
                // With write access, Add opens the wizard for a new connection with the hidden
                // field as its value control, and OnAddButtonClick reads the new id from that
                // field. Otherwise the three editing buttons are disabled once, and WebControl
                // keeps Enabled in view state.
                if (PermissionAccess == Security.TablePermissionAccess.Write)
                {
                    AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(
                        new SmtpConnectionWizardOptions(this)
                        {
                            ClientValueControl = "NewConnectionHiddenField",
                            IsNew = true
                        });
                }
                else
                {
                    AddButton.Enabled = false;
                    EditButton.Enabled = false;
                    RemoveButton.Enabled = false;
                }
                
                Initialized = true;
            }

            // Checked on every request: with nothing selected, for example after removing the last
            // connection, Edit and Remove are turned off.
            if (connectionsDropDownList.SelectedIndex == -1)
            {
                RemoveButton.Enabled = false;
                EditButton.Enabled = false;
            }
            
            base.OnPreRender(e);
        }

        /// <summary>
        /// Updates button state and the remembered name for the current selection. new Guid(value)
        /// throws on an empty value, so nothing is done when no item is selected.
        /// </summary>
        protected void OnConnectionsDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            string value = ConnectionsDropDownList.SelectedValue;
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // The default connection can't be removed from here; Edit keeps its current state.
            if (new Guid(value) == DefaultConnection)
            {
                RemoveButton.Enabled = false;
            }
            else if (!string.IsNullOrEmpty(value) &&
                     PermissionAccess != Security.TablePermissionAccess.Read)
            {
                // A selection other than the default re-enables all four buttons, unless access is
                // read-only.
                RemoveButton.Enabled = true;
                EditButton.Enabled = true;
                AddButton.Enabled = true;
                RefreshButton.Enabled = true;
            }

            if (!string.IsNullOrEmpty(value) &&
                PermissionAccess == Security.TablePermissionAccess.Write)
            {
                // Edit opens the wizard with the list box as its value control; the list's item
                // values are connection ids.
                EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(
                    new SmtpConnectionWizardOptions(this)
                    {
                        ClientValueControl = "ConnectionsDropDownList"
                    });
            }

            // The stored definition is looked up to remember its name, which is what keeps the
            // selection across later rebinds.
            SmtpConnectionDefinition definition =
                SmtpConnectionDefinition.GetConnection(this, new Guid(value));
            
            if (definition != null && SelectedConnectionName != definition.Name)
            {
                SelectedConnectionName = definition.Name;
            }
        }

        /// <summary>
        /// After the Add dialog, the hidden field holds the value the dialog left there. An empty
        /// value only rebinds.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            OnRefresh(NewConnectionHiddenField.Value);
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            OnRefresh(ConnectionsDropDownList.SelectedValue);
        }

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            OnRefresh(ConnectionsDropDownList.SelectedValue);
        }

        /// <summary>
        /// Rebinding restores the selection by the remembered name. The given id then overrides
        /// that selection when TrySetSelectedValue finds it, and the handler refreshes the name and
        /// the buttons. Otherwise the name-based selection stands and the handler does not run.
        /// </summary>
        private void OnRefresh(string selectedValue)
        {
            ListBox connectionsDropDownList = ConnectionsDropDownList;
            BindConnections(connectionsDropDownList);

            if (connectionsDropDownList.Items.Count > 0 &&
                !string.IsNullOrEmpty(selectedValue) &&
                connectionsDropDownList.TrySetSelectedValue(selectedValue))
            {
                OnConnectionsDropDownListSelectedIndexChanged(connectionsDropDownList, EventArgs.Empty);                
            }
        }

        /// <summary>
        /// Selects the item above the removed one after the rebind: removing index 2 selects index
        /// 1. Removing index 0 selects the new first item when the list held more than one item,
        /// counted before the rebind. Removing the only item leaves -1 (no selection), and the
        /// handler then returns early.
        /// </summary>
        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            ListBox connectionsDropDownList = ConnectionsDropDownList;
            string value = connectionsDropDownList.SelectedValue;

            if (!string.IsNullOrEmpty(value))
            {
                int currentIndex = connectionsDropDownList.SelectedIndex;
                DeleteSystemDefinitionObject(new Guid(value));
                currentIndex--;

                if (currentIndex == -1 && connectionsDropDownList.Items.Count > 1)
                {
                    currentIndex = 0;
                }

                BindConnections(connectionsDropDownList);
                connectionsDropDownList.SelectedIndex = currentIndex;

                OnConnectionsDropDownListSelectedIndexChanged(connectionsDropDownList, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Items are sorted by name, with the id as the value. The remembered name is read before
        /// Clear and is used to reselect after the items are added.
        /// </summary>
        private void BindConnections(ListBox connectionsDropDownList)
        {
            string currentValue = SelectedConnectionName;
            connectionsDropDownList.Items.Clear();

            foreach (var connection in 
                SmtpConnectionDefinition.GetConnections(this).OrderBy(c => c.Name))
            {
                var connectionItem = new ListItem(connection.Name, connection.Id.ToString());
                connectionsDropDownList.Items.Add(connectionItem);

                if (connection.Default)
                {
                    DefaultConnection = connection.Id;
                }
            }

            connectionsDropDownList.TrySetSelectedValueByText(currentValue);
        }
    }
}
