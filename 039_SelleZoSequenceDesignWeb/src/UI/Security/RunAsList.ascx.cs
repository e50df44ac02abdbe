/*
 * Shows the stored credentials in a list box and lets users with write access add, edit and remove
 * them through modal dialogs. The list is bound once on the first request, guarded by an
 * Initialized flag kept in view state. It is bound again after each edit, add or remove, and the
 * selection is then restored by value. Each selection change loads the chosen credential into
 * Credential and points the Edit button at the edit dialog for it.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.UI;
using SelleZo.Sequence.Design.Web.UI.Security.Credentials;
using IServiceProvider = System.IServiceProvider;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RunAsList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>
    {
        public override Guid SystemTableId
        {
            get
            {
                return CredentialDefinition.TableDataSourceGuid;
            }
        }

        /// <summary>
        /// Gets or sets the name of the selected definition.
        /// </summary>
        /// <value>The name of the selected definition.</value>
        public string SelectedDefinitionName
        {
            get
            {
                // BindRunAsList compares this against each credential's Name to preselect an item.
                // RunAsListWizard sets it on the first request, before this control loads.
                return ViewState.Get<string>("SelectedDefinitionName");
            }
            set
            {
                ViewState.Set("SelectedDefinitionName", value);
            }
        }

        public ICredential Credential
        {
            get
            {
                return ViewState.Get<ICredential>("Credential");
            }
            set
            {
                ViewState.Set("Credential", value);
            }
        }

        public Unit Height
        {
            get
            {
                return ViewState.Get("Height", Unit.Pixel(150));
            }
            set
            {
                ViewState.Set("Height", value);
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
                ViewState.Set("Initialized", value);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Binding only on the first request lets view state carry the items and the selection
            // across postbacks. The handlers are attached on every request because event wiring is
            // not kept between requests.
            if (!IsPostBack)
                LoadList();
            EditButton.Click += new EventHandler(OnEditButtonClick);
            RemoveButton.Click += new EventHandler(OnRemoveButtonClick);
            RunAsListDropDownList.SelectedIndexChanged += new EventHandler(OnRunAsListDropDownListSelectedIndexChanged);

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(RunAsListDropDownList);
            this.RegisterControlOnClient(NewRunAsHiddenField);
            Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

            // This list is bound on every prerender, so each request gets one link per credential
            // type, with dialog hooks that match the current write access.
            typeListView.DataSource = CredentialDesigner.Descriptors;
            typeListView.DataBind();

            base.OnPreRender(e);
        }

        private void LoadList()
        {
            if (!Initialized)
            {
                RunAsListDropDownList.Height = Height;
                BindRunAsList();
                #region Component Permission Assurance
                // BindRunAsList may already have enabled Edit and Remove through the selection
                // handler. This block settles the final state of all three buttons according to
                // write access.
                if (PermissionAccess == TablePermissionAccess.Write)
                {
                    AddButton.Enabled = true;
                    EditButton.Enabled = true;
                    RemoveButton.Enabled = true;
                }
                else
                {
                    AddButton.Enabled = false;
                    EditButton.Enabled = false;
                    RemoveButton.Enabled = false;
                }
                #endregion
                Initialized = true;
            }
            // SelectedIndex stays at -1 here only when there are no credentials, because
            // BindRunAsList selects the first item whenever the list has any.
            if (RunAsListDropDownList.SelectedIndex == -1)
            {
                RemoveButton.Enabled = false;
                EditButton.Enabled = false;
            }
        }

        protected void OnRunAsListDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedIndexChanged();
        }

        private void SelectedIndexChanged()
        {
            var value = RunAsListDropDownList.SelectedValue;
            Credential = CredentialProvider.Instance.GetCredential(new Guid(value), this);

            if (PermissionAccess == TablePermissionAccess.Write)
            {
                RemoveButton.Enabled = true;
                EditButton.Enabled = true;

                // Opens the edit dialog in existing-credential mode. Its width is then set to the
                // credential's designer width, which replaces the 350 pixels set by the
                // RunAsWizardOptions constructor.
                var options = new RunAsWizardOptions(this)
                {
                    IsNew = false,
                    ClientValueControl = nameof(RunAsListDropDownList),
                };

                options.Width = Credential.GetDesignerWidth(this);

                EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
            }
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            // Binds the list again so that saved changes, such as a new display name, appear, and
            // then reselects the credential that was selected.
            OnRefresh(RunAsListDropDownList.SelectedValue);
        }

        private void OnRefresh(string selectedValue)
        {
            var radDropDownList = RunAsListDropDownList;
            BindRunAsList();

            // Stops once the list is bound if it is empty or no value was given, which leaves
            // BindRunAsList's default selection in place.
            if (!(radDropDownList.Items.Count > 0) || string.IsNullOrEmpty(selectedValue)) return;

            // When the value is found, the selection handler runs again so that Credential and the
            // Edit dialog reference match the restored item.
            if (radDropDownList.TrySetSelectedValue(selectedValue))
                OnRunAsListDropDownListSelectedIndexChanged(radDropDownList, EventArgs.Empty);
        }

        void OnRemoveButtonClick(object sender, EventArgs e)
        {
            var drop = RunAsListDropDownList;
            var strId = drop.SelectedValue;
            
            if (!string.IsNullOrEmpty(strId))
            {
                // The index is read before the delete and moved back by one while the list still
                // holds the removed item. For example, removing the item at index 2 selects index
                // 1, and that Id survives the rebinding. Removing the first item sets -1, which
                // gives an empty value, so OnRefresh keeps the default first item.
                var selectedIndex = drop.SelectedIndex;
                DeleteSystemDefinitionObject(new Guid(strId));
                selectedIndex--;
                drop.SelectedIndex = selectedIndex;
                
                OnRefresh(drop.SelectedValue);
            }
        }

        private void BindRunAsList()
        {
            RunAsListDropDownList.Items.Clear();

            foreach (var info in CredentialProvider.Instance.GetCredentials(this))
            {
                var item = new ListItem(info.DisplayName, info.Id.ToString());
                RunAsListDropDownList.Items.Add(item);

                // Selects the credential whose Name matches SelectedDefinitionName, so a name
                // passed in by the wizard page becomes the starting selection.
                if (info.Name == SelectedDefinitionName)
                    item.Selected = true;
            }

            // An empty list skips the selection handler, because that handler parses the selected
            // value, a credential Id string, as a Guid.
            if (RunAsListDropDownList.Items.Count <= 0) return;

            if (RunAsListDropDownList.SelectedIndex == -1)
                RunAsListDropDownList.SelectedIndex = 0;

            OnRunAsListDropDownListSelectedIndexChanged(RunAsListDropDownList, EventArgs.Empty);
        }

        protected void OnTypeItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType != ListViewItemType.DataItem) return;

            var ui = (CredentialDesigner.CredentialUIDescriptor) ((ListViewDataItem)e.Item).DataItem;
            var button = e.Item.FindControl<LinkButton>("typeListBoxItem");
            button.Text = ui.DisplayName;

            if (PermissionAccess == TablePermissionAccess.Write)
            {
                // Opens the dialog in new mode for this credential type. The type name is written
                // into the dialog's query string, and the width comes from that type's designer
                // width instead of the 350 pixel default.
                var options = new RunAsWizardOptions(this)
                {
                    IsNew = true,
                    Type = ui.TypeName,
                    Width = Type.GetType(ui.TypeName).GetDesignerWidth(this),
                    ClientValueControl = nameof(NewRunAsHiddenField),
                };

                button.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
                button.Attributes.Add("credentialtype", ui.TypeName);
            }
        }
        
        protected void OnTypeItemCommand(object sender, ListViewCommandEventArgs e)
        {
            // string.Equals compares ordinally, so only the exact command name AddToList refreshes
            // the list. It reselects the value left in the hidden field that is registered on the
            // client during prerender.
            if (string.Equals(e.CommandName, "AddToList"))
            {
                OnRefresh(NewRunAsHiddenField.Value);
            }
        }
    }
}
