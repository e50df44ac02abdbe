/*
 * Lists every in-process service consumer definition in a list box and lets users with write
 * permission add, edit and remove them. Add and Edit open a modal wizard on the client. When the
 * dialog posts back, the list is rebound and the affected consumer is reselected; for Add, the
 * value to reselect is read from a hidden field. Every run of the selection handler stores the
 * consumer name in view state and raises SelectedFactoryChanged. Through
 * IDynamicProxyFactoryListEditor the control reports that name and the hash string of the web
 * service listener that the consumer names as its factory.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Extensions.Design.UI.DynamicObjects.ServiceModel;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web.UI.Scripts;

    public class InProcessConsumersList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
    {
        /// <summary>
        /// Key under which SelectedFactoryChanged handlers are stored in the control's Events list.
        /// It is a single static instance, so every control uses the same key.
        /// </summary>
        private static readonly object eventSelectedFactoryChanged = new object();

        protected HiddenField NewInProcessConsumerHiddenField;

        protected ListBox InProcessConsumersDropDownList;

        protected Button AddButton;

        protected Button EditButton;

        protected Button RemoveButton;

        protected Button RefreshButton;

        /// <value>
        /// The system table id.
        /// </value>
        public override Guid SystemTableId
        {
            get
            {
                return InProcessServiceConsumerSystemDefinitionObject.TableDataSourceGuid;
            }
        }

        /// <value>
        /// The name of the selected definition.
        /// </value>
        public string SelectedDefinitionName
        {
            get
            {
                return ViewState.Get<string>("SelectedDefinitionName");
            }
            set
            {
                ViewState.Set("SelectedDefinitionName", value);
            }
        }

        /// <summary>
        /// Looked up by the stored name on each read instead of being kept in view state; it is
        /// null when no name is stored.
        /// </summary>
        public InProcessServiceConsumerDefinition SelectedDefinition
        {
            get
            {
                string selectedDefinitionName = SelectedDefinitionName;
                if (!string.IsNullOrEmpty(selectedDefinitionName))
                {
                    return InProcessServiceConsumerDefinition.GetInProcessServiceConsumer(this, selectedDefinitionName);
                }
                return null;
            }
        }

        /// <value>
        /// The height.
        /// </value>
        public Unit Height
        {
            get
            {
                // Defaults to 350 pixels and is applied to the list only on the first render.
                return ViewState.Get<Unit>("Height", Unit.Pixel(350));
            }
            set
            {
                ViewState.Set("Height", value);
            }
        }

        /// <value>
        ///   <c>true</c> if initialized; otherwise, <c>false</c>.
        /// </value>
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
            base.OnLoad(e);

            AddButton.Click += OnAddButtonClick;
            EditButton.Click += OnEditButtonClick;
            RemoveButton.Click += OnRemoveButtonClick;
            RefreshButton.Click += OnRefreshButtonClick;

            InProcessConsumersDropDownList.SelectedIndexChanged += OnInProcessConsumersDropDownListSelectedIndexChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            var inProcessConsumersDropDownList = InProcessConsumersDropDownList;
            this.RegisterControlOnClient(inProcessConsumersDropDownList);
            this.RegisterControlOnClient(NewInProcessConsumerHiddenField);
            // Registered on every render, outside the Initialized guard.
            ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnInProcessConsumersDropDownListInit();", true);
            Page.ClientScript.RegisterShowModalDialogScriptBlock(this);
            if (!Initialized)
            {
                // On the first render the list is bound and the first item is selected if the
                // stored name matched none. The selection handler then runs, so the buttons,
                // SelectedDefinitionName and any SelectedFactoryChanged listeners reflect that
                // item.
                inProcessConsumersDropDownList.Height = Height;
                BindInProcessConsumers(inProcessConsumersDropDownList);
                if (inProcessConsumersDropDownList.Items.Count > 0)
                {
                    if (inProcessConsumersDropDownList.SelectedIndex == -1)
                    {
                        inProcessConsumersDropDownList.SelectedIndex = 0;
                    }
                    OnInProcessConsumersDropDownListSelectedIndexChanged(inProcessConsumersDropDownList, EventArgs.Empty);
                }
                // Only write access gets a working Add button, which opens the wizard on the
                // client with IsNew set and the hidden field named as the place for its result.
                // Without write access, all three buttons start disabled.
                if (PermissionAccess == TablePermissionAccess.Write)
                {
                    var wizardOptions = new InProcessConsumerWizardOptions(this)
                    {
                        ClientValueControl = nameof(NewInProcessConsumerHiddenField),
                        IsNew = true
                    };

                    AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(wizardOptions);
                }
                else
                {
                    AddButton.Enabled = false;
                    EditButton.Enabled = false;
                    RemoveButton.Enabled = false;
                }
                Initialized = true;
            }
            // Checked on every render, so removing the last consumer leaves Edit and Remove
            // disabled.
            if (inProcessConsumersDropDownList.SelectedIndex == -1)
            {
                RemoveButton.Enabled = false;
                EditButton.Enabled = false;
            }

            base.OnPreRender(e);
        }
        
        protected void OnInProcessConsumersDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            var inProcessConsumerId = InProcessConsumersDropDownList.SelectedValue;
            if (!string.IsNullOrEmpty(inProcessConsumerId))
            {
                // Edit and Remove are enabled here only for write access; Edit's dialog is told to
                // use the list box as its value control.
                if (PermissionAccess == TablePermissionAccess.Write)
                {
                    RemoveButton.Enabled = true;
                    EditButton.Enabled = true;
                    var wizardOptions = new InProcessConsumerWizardOptions(this)
                    {
                        ClientValueControl = nameof(InProcessConsumersDropDownList)
                    };

                    EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(wizardOptions);
                }
                // SelectedDefinitionName changes only when a consumer is found for the Id; an Id
                // that matches nothing leaves the previous name in place.
                InProcessServiceConsumerDefinition inProcessConsumer = InProcessServiceConsumerDefinition.GetInProcessServiceConsumer(this, new Guid(inProcessConsumerId));
                if (inProcessConsumer != null && SelectedDefinitionName != inProcessConsumer.Name)
                {
                    SelectedDefinitionName = inProcessConsumer.Name;
                }
            }
            else
            {
                // No selection clears the name, so SelectedDefinition becomes null and the factory
                // hash becomes empty.
                SelectedDefinitionName = null;
            }
            // Raised on every call, even when the name did not change.
            OnSelectedFactoryChanged();
        }

        private void OnAddButtonClick(object sender, EventArgs args)
        {
            // The Add dialog leaves its result in the hidden field, and that value is reselected
            // after rebinding.
            OnRefresh(NewInProcessConsumerHiddenField.Value);
        }

        private void OnEditButtonClick(object sender, EventArgs args)
        {
            OnRefresh(InProcessConsumersDropDownList.SelectedValue);
        }
        
        private void OnRefreshButtonClick(object sender, EventArgs args)
        {
            OnRefresh(InProcessConsumersDropDownList.SelectedValue);
        }

        /// <summary>
        /// Rebinds the list and runs the selection handler only when TrySetSelectedValue succeeds
        /// for the given value; otherwise the list keeps whatever the bind preselected by name.
        /// </summary>
        private void OnRefresh(string selectedValue)
        {
            var controlDb = InProcessConsumersDropDownList;

            BindInProcessConsumers(controlDb);
            
            if (controlDb.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && controlDb.TrySetSelectedValue(selectedValue))
            {
                OnInProcessConsumersDropDownListSelectedIndexChanged(controlDb, EventArgs.Empty);
            }
        }

        private void OnRemoveButtonClick(object sender, EventArgs args)
        {
            var controlDb = InProcessConsumersDropDownList;
            var inProcessConsumerId = controlDb.SelectedValue;
            if (!string.IsNullOrEmpty(inProcessConsumerId))
            {
                var selectedIndex = controlDb.SelectedIndex;

                DeleteSystemDefinitionObject(new Guid(inProcessConsumerId));

                // Selects the item above the removed one after rebinding: for items A, B, C with B
                // removed, index 1 becomes 0 and A is selected. Removing the first of several
                // items gives -1, which becomes 0 so the new first item is chosen. Items.Count
                // here still includes the deleted item, so removing the only item keeps -1 and
                // leaves nothing selected.
                selectedIndex -= 1;

                if (selectedIndex == -1 && controlDb.Items.Count > 1)
                {
                    selectedIndex = 0;
                }

                BindInProcessConsumers(controlDb);

                controlDb.SelectedIndex = selectedIndex;
                OnInProcessConsumersDropDownListSelectedIndexChanged(controlDb, EventArgs.Empty);
            }
        }
        
        private void BindInProcessConsumers(ListBox inProcessConsumersDropDownList)
        {
            // Cleared before adding so rebinding never duplicates items. Items are sorted by name
            // with the Id as their value, and the one whose name equals SelectedDefinitionName
            // (case-sensitive) is preselected.
            inProcessConsumersDropDownList.Items.Clear();
            foreach (var name in InProcessServiceConsumerDefinition.GetInProcessServiceConsumers(this).OrderBy(d => d.Name))
            {
                ListItem listItem = new ListItem(name.Name, name.Id.ToString());
                inProcessConsumersDropDownList.Items.Add(listItem);
                if (name.Name == SelectedDefinitionName)
                {
                    listItem.Selected = true;
                }
            }
        }
        
        private void OnSelectedFactoryChanged()
        {
            // Handlers come from the control's Events list, where the explicit interface event
            // stores them under the shared key.
            var eventHandler = (EventHandler)Events[eventSelectedFactoryChanged];
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no selected consumer or no listener matches its
        /// FactoryName; otherwise it returns that listener's HashString.
        /// </summary>
        private string GetSelectedFactoryHash()
        {
            if (SelectedDefinition == null)
            {
                return string.Empty;
            }
            var proxyDefinition = WebServiceListenerDefinition.GetWebServiceListener(this, SelectedDefinition.FactoryName);
            if (proxyDefinition == null)
            {
                return string.Empty;
            }
            return proxyDefinition.HashString;
        }

        #region IDynamicProxyFactoryListEditor Members

        /// <summary>
        /// The factory name that callers see is the consumer name; setting it preselects that
        /// consumer on the next bind.
        /// </summary>
        string IDynamicProxyFactoryListEditor.SelectedFactoryName
        {
            get
            {
                return SelectedDefinitionName;
            }
            set
            {
                SelectedDefinitionName = value;
            }
        }

        string IDynamicProxyFactoryListEditor.SelectedFactoryHash
        {
            get
            {
                return GetSelectedFactoryHash();
            }
        }

        event EventHandler IDynamicProxyFactoryListEditor.SelectedFactoryChanged
        {
            add
            {
                Events.AddHandler(eventSelectedFactoryChanged, value);
            }
            remove
            {
                Events.RemoveHandler(eventSelectedFactoryChanged, value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Dialog options for the consumers wizard. The two-argument constructor, used by the wizard
    /// page, builds them from a query string. The one-argument constructor sets the wizard page URL
    /// and a fixed 650 by 540 pixel size without scrolling or a status bar.
    /// </summary>
    [Serializable]
    public class InProcessConsumersWizardOptions : ShowModalDialogOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InProcessConsumersWizardOptions" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="query">The query.</param>
        internal InProcessConsumersWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="InProcessConsumersWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public InProcessConsumersWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/InProcessServiceConsumers/InProcessConsumersWizard.aspx";
            Width = Unit.Pixel(650);
            Height = Unit.Pixel(540);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
            CancelPostBack = true;
        }
    }
}
