/*
 * Lists the stored SAP consumers in a list box, tracks the selected one by name in ViewState and
 * reports changes through IDynamicProxyFactoryListEditor.SelectedFactoryChanged. Add, Edit and
 * Refresh follow the consumer wizard dialog; on postback they rebind the list and reselect a
 * consumer by Id. Remove deletes the consumer from table storage and moves the selection. Every
 * selection change goes through OnConsumersDropDownListSelectedIndexChanged, which updates
 * SelectedDefinitionName, rewires the Edit button and raises the event.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.SAPConnector.Models;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI;


namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    public class SAPConsumersList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
    {
        protected HiddenField NewConsumerHiddenField;
        protected ListBox ConsumersDropDownList;
        protected Button AddButton;
        protected Button EditButton;
        protected Button RemoveButton;
        protected Button RefreshButton;

        public override Guid SystemTableId
        {
            get { return SAPConsumerDefinition.TableDataSourceGuid; }
        }
        public string SelectedDefinitionName
        {
            get { return ViewState.Get<string>("SelectedDefinitionName"); }
            set { ViewState.Set("SelectedDefinitionName", value); }
        }
        /// <summary>
        /// Looks the consumer up by name on every call and returns null when no name is selected.
        /// </summary>
        public SAPConsumerDefinition SelectedDefinition
        {
            get
            { 
                string name = SelectedDefinitionName;

                if (!string.IsNullOrEmpty(name))
                {
                    return SAPConsumerDefinition.GetConsumer(this, name);
                }

                return null;
            }
        }
        /// <summary>
        /// Defaults to 350 pixels and is applied to the list box only on the first render.
        /// </summary>
        public Unit Height
        {
            get { return ViewState.Get<Unit>("Height", Unit.Pixel(350)); }
            set { ViewState.Set("Height", value); }
        }
        public bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            AddButton.Click += OnAddButtonClick;
            EditButton.Click += OnEditButtonClick;
            RemoveButton.Click += OnRemoveButtonClick;
            RefreshButton.Click += OnRefreshButtonClick;
            ConsumersDropDownList.SelectedIndexChanged += new EventHandler(OnConsumersDropDownListSelectedIndexChanged);
        }
        /// <summary>
        /// The first render binds the list and selects the first item when none matches
        /// SelectedDefinitionName. It then runs the selection handler so the name and the Edit
        /// button are set before the page is shown. Later renders only disable Edit and Remove when
        /// nothing is selected.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            ListBox consumersDropDownList = ConsumersDropDownList;
            this.RegisterControlOnClient(consumersDropDownList);
            this.RegisterControlOnClient(NewConsumerHiddenField);
            ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnConsumersDropDownListInit();", true);
            this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

            if (!Initialized)
            {
                consumersDropDownList.Height = Height;
                BindConsumers(consumersDropDownList);

                if (consumersDropDownList.Items.Count > 0)
                {
                    if (consumersDropDownList.SelectedIndex == -1)
                    {
                        consumersDropDownList.SelectedIndex = 0;
                    }

                    OnConsumersDropDownListSelectedIndexChanged(consumersDropDownList, EventArgs.Empty);
                }

                // With read access only, Add, Edit and Remove are disabled. Otherwise Add opens
                // the wizard for a new consumer, and the wizard writes its result into
                // NewConsumerHiddenField.
                if (PermissionAccess == TablePermissionAccess.Read)
                {
                    AddButton.Enabled = false;
                    EditButton.Enabled = false;
                    RemoveButton.Enabled = false;
                }
                else
                {
                    SAPConsumerWizardOptions options = new SAPConsumerWizardOptions(this);
                    options.ClientValueControl = "NewConsumerHiddenField";
                    options.IsNew = true;

                    AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
                }

                Initialized = true;
            }

            if (consumersDropDownList.SelectedIndex == -1)
            {
                RemoveButton.Enabled = false;
                EditButton.Enabled = false;
            }

            base.OnPreRender(e);
        }
        /// <summary>
        /// Item values are consumer Id strings, so the selected value is parsed as a Guid, and an
        /// empty value clears the name. The Edit dialog writes its result back into the list box.
        /// SelectedFactoryChanged is raised every time, even when the name did not change.
        /// </summary>
        protected void OnConsumersDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedValue = ConsumersDropDownList.SelectedValue;

            if (!string.IsNullOrEmpty(selectedValue))
            {
                if (PermissionAccess != TablePermissionAccess.Read)
                {
                    RemoveButton.Enabled = true;
                    EditButton.Enabled = true;

                    SAPConsumerWizardOptions options = new SAPConsumerWizardOptions(this);
                    options.ClientValueControl = "ConsumersDropDownList";
                    EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
                }

                SAPConsumerDefinition consumer = SAPConsumerDefinition.GetConsumer(this, new Guid(selectedValue));
                if (consumer != null && SelectedDefinitionName != consumer.Name)
                {
                    SelectedDefinitionName = consumer.Name;
                }
            }
            else
            {
                SelectedDefinitionName = null;
            }
            OnSelectedFactoryChanged();
        }
        /// <summary>
        /// After the add dialog posts back, the hidden field value is matched against the item
        /// values, which are consumer Ids.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            OnRefresh(NewConsumerHiddenField.Value);
        }
        private void OnEditButtonClick(object sender, EventArgs e)
        {
            OnRefresh(ConsumersDropDownList.SelectedValue);
        }
        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            OnRefresh(ConsumersDropDownList.SelectedValue);
        }
        /// <summary>
        /// Rebinds from storage and reselects selectedValue. The selection handler runs only if an
        /// item with that value was found; otherwise the selection BindConsumers made from
        /// SelectedDefinitionName stays.
        /// </summary>
        private void OnRefresh(string selectedValue)
        {
            ListBox consumersDropDownList = ConsumersDropDownList;
            BindConsumers(consumersDropDownList);

            if (consumersDropDownList.Items.Count > 0 &&
                !string.IsNullOrEmpty(selectedValue) &&
                consumersDropDownList.TrySetSelectedValue(selectedValue))
            {
                OnConsumersDropDownListSelectedIndexChanged(consumersDropDownList, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Deletes the selected consumer and selects the item above it. Deleting index 2 selects
        /// index 1 after rebinding. Deleting index 0 gives -1, which becomes 0 when the list had
        /// more than one item; that count is taken before rebinding, so it still includes the
        /// deleted item. Deleting the only item leaves -1, which clears the selection and the name.
        /// </summary>
        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            ListBox consumersDropDownList = ConsumersDropDownList;
            string consumerId = consumersDropDownList.SelectedValue;

            if (!string.IsNullOrEmpty(consumerId))
            {
                int i = consumersDropDownList.SelectedIndex;
                DeleteSystemDefinitionObject(new Guid(consumerId));

                i--;
                if (i == -1 && consumersDropDownList.Items.Count > 1)
                {
                    i = 0;
                }

                BindConsumers(consumersDropDownList);
                consumersDropDownList.SelectedIndex = i;
                OnConsumersDropDownListSelectedIndexChanged(consumersDropDownList, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Rebuilds the items with the consumer name as text and its Id as value. It selects the
        /// item whose name equals SelectedDefinitionName exactly, case-sensitively.
        /// </summary>
        private void BindConsumers(ListBox consumersDropDownList)
        {
            consumersDropDownList.Items.Clear();

            foreach (SAPConsumerDefinition consumer in (SAPConsumerDefinition.GetConsumers(this)))
            {
                ListItem item = new ListItem(consumer.Name, consumer.Id.ToString());
                consumersDropDownList.Items.Add(item);
                
                if (consumer.Name == SelectedDefinitionName)
                {
                    item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Key in the control's Events list under which SelectedFactoryChanged handlers are stored.
        /// </summary>
        private static readonly object eventSelectedFactoryChanged = new object();

        private void OnSelectedFactoryChanged()
        {
            EventHandler handler = (EventHandler)Events[eventSelectedFactoryChanged];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        string IDynamicProxyFactoryListEditor.SelectedFactoryName
        {
            get
            {
                return this.SelectedDefinitionName;
            }
            set
            {
                this.SelectedDefinitionName = value;
            }
        }
        /// <summary>
        /// Hash of the selected consumer's stored definition, or an empty string when no consumer
        /// is selected.
        /// </summary>
        string IDynamicProxyFactoryListEditor.SelectedFactoryHash
        {
            get
            {
                var selectedDefinition = this.SelectedDefinition;

                if (selectedDefinition != null)
                {
                    return selectedDefinition.HashString;
                }

                return string.Empty;
            }
        }
        event EventHandler IDynamicProxyFactoryListEditor.SelectedFactoryChanged
        {
            add { Events.AddHandler(eventSelectedFactoryChanged, value); }
            remove { Events.RemoveHandler(eventSelectedFactoryChanged, value); }
        }
    }
}
