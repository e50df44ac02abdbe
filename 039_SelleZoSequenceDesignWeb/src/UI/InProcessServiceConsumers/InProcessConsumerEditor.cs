/*
 * Edits one in-process service consumer definition: the user picks a web service listener from a
 * list box and gives a name, and the control keeps the resulting
 * InProcessServiceConsumerDefinition in view state across postbacks. Choosing a listener creates
 * or updates that definition, using the listener's name as its factory name. For a new consumer it
 * also proposes a unique consumer name. Save and Delete are called from outside; they turn the
 * stored definition into a system definition object and add, update or delete it through the base
 * class. The list is bound on the first render, and after that only through the refresh button.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers
{
    public class InProcessConsumerEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        /// <summary>
        /// Bit that a listener's AccessFlags must have set for the listener to be offered. For
        /// example, flags 6 pass because 6 &amp; 4 is 4, while flags 3 fail because 3 &amp; 4 is 0.
        /// </summary>
        private const int ExecuteAccessFlag = 4;

        protected HiddenField NewInProcessConsumerHiddenField;

        protected TextBox NameTextBox;

        protected Button RefreshButton;

        protected ListBox InProcessListenersDropDownList;

        public override Guid SystemTableId
        {
            get
            {
                return InProcessServiceConsumerSystemDefinitionObject.TableDataSourceGuid;
            }
        }

        /// <summary>
        /// Kept in view state, so it survives postbacks. It stays null until a listener is
        /// selected; the selection handler, the name box handler, Save and Delete all read it.
        /// </summary>
        public InProcessServiceConsumerDefinition Definition
        {
            get
            {
                return ViewState.Get<InProcessServiceConsumerDefinition>("Definition");
            }
            set
            {
                ViewState.Set("Definition", value);
            }
        }

        /// <summary>
        /// True while the definition has not been stored yet. Save uses it to choose add over
        /// update, and name validation and name suggestion behave differently while it is set.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return ViewState.Get<bool>("IsNew");
            }
            set
            {
                ViewState.Set("IsNew", value);
            }
        }

        /// <summary>
        /// Name of the listener chosen last. The selection handler compares against it so that the
        /// name suggestion runs only when the chosen listener really changes.
        /// </summary>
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
        /// List box height, applied only on the first render; it defaults to 300 pixels.
        /// </summary>
        public Unit Height
        {
            get
            {
                return ViewState.Get<Unit>("Height", Unit.Pixel(300));
            }
            set
            {
                ViewState.Set("Height", value);
            }
        }

        /// <summary>
        /// Set after the first render's binding, so later renders keep the posted list instead of
        /// binding it again.
        /// </summary>
        private bool Initialized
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

        protected override ITextControl ControlToValidateForSpecialCharacters => NameTextBox;

        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                // A null definition means no listener has been selected yet, so there is nothing
                // to save.
                var serviceConsumer = (ISystemDefinitionObjectConverter)Definition;
                if (serviceConsumer == null)
                {
                    throw new InvalidOperationException(DesignRs.ExServiceConsumerRequired);
                }
                if (IsNew)
                {
                    AddSystemDefinitionObject(serviceConsumer.ToSystemDefinitionObject());
                    // Cleared so that a second Save on the same control updates the object just
                    // added instead of adding it again.
                    IsNew = false;
                }
                else
                {
                    UpdateSystemDefinitionObject(serviceConsumer.ToSystemDefinitionObject());
                }
            }
            catch
            {
                throw;
            }
        }

        public void Delete()
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                var serviceConsumer = (ISystemDefinitionObjectConverter)Definition;
                // A definition that was never added has no stored object, so nothing is deleted.
                if (!IsNew)
                {
                    DeleteSystemDefinitionObject(serviceConsumer.ToSystemDefinitionObject().Id);
                }
            }
            catch
            {
                throw;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Handlers are attached on every load because event wiring is not kept across
            // postbacks.
            NameTextBox.TextChanged += OnNameTextBoxTextChanged;
            RefreshButton.Click += OnRefreshButtonClick;
            InProcessListenersDropDownList.SelectedIndexChanged += OnInProcessListenersDropDownListSelectedIndexChanged;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            var inProcessListenersDropDownList = InProcessListenersDropDownList;
            var serviceConsumer = Definition;
            this.RegisterControlOnClient(inProcessListenersDropDownList);
            this.RegisterControlOnClient(NewInProcessConsumerHiddenField);
            // The client init script is registered on every render, outside the Initialized guard,
            // so it is part of every response.
            ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnInProcessListenersDropDownListInit();", true);
            if (!Initialized)
            {
                try
                {
                    inProcessListenersDropDownList.Height = Height;
                    BindInProcessListeners(inProcessListenersDropDownList);
                    if (serviceConsumer != null)
                    {
                        NameTextBox.Text = serviceConsumer.Name;
                    }
                }
                finally
                {
                    // Set in finally, so the list is not bound again on the next render even when
                    // binding throws.
                    Initialized = true;
                }
            }

            SpecialCharactersErrorMessage = RsAlerts.NameSpecialCharacter2;

            base.OnPreRender(e);
        }

        /// <summary>
        /// Called when [in process listeners drop down list selected index changed].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnInProcessListenersDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Item values are listener Id strings written by BindInProcessListeners, so they parse
            // as a Guid.
            var inProcessListenerId = InProcessListenersDropDownList.SelectedValue;
            if (!string.IsNullOrEmpty(inProcessListenerId))
            {
                var inProcessListenerDefinition = WebServiceListenerDefinition.GetWebServiceListener(this, new Guid(inProcessListenerId));
                if (inProcessListenerDefinition != null && SelectedDefinitionName != inProcessListenerDefinition.Name)
                {
                    SelectedDefinitionName = inProcessListenerDefinition.Name;
                    // A name is suggested only for a new consumer whose name box is empty, so a
                    // name the user typed is never overwritten.
                    if (IsNew && string.IsNullOrEmpty(NameTextBox.Text))
                    {
                        NameTextBox.Text = GetNewServiceConsumerName(inProcessListenerDefinition.Name);
                    }
                }
                // A listener removed since the list was bound leaves the consumer as it was.
                if (inProcessListenerDefinition == null)
                {
                    return;
                }
                // The first selection creates the definition; later selections overwrite its name,
                // provider and factory, so it always points at the listener chosen last.
                if (Definition == null)
                {
                    Definition = new InProcessServiceConsumerDefinition(NameTextBox.Text, "WebServiceListenerProvider", inProcessListenerDefinition.Name);
                }
                else
                {
                    Definition.Name = NameTextBox.Text;
                    Definition.ProviderName = "WebServiceListenerProvider";
                    Definition.FactoryName = inProcessListenerDefinition.Name;
                }
                ScriptManager.RegisterStartupScript(Page, typeof(Control), "DefinitionSelected", "OnDefinitionSelected();", true);
            }
        }

        /// <summary>
        /// Called when [name server validate].
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="args">The <see cref="ServerValidateEventArgs"/> instance containing the event data.</param>
        protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            // Names are compared case-insensitively. A new consumer may match no existing name at
            // all, while an existing one is allowed to keep its own name, which is found by Id.
            // For example, renaming a consumer to 'orders' fails if another consumer is already
            // named 'Orders'.
            if (IsNew)
            {
                args.IsValid = !InProcessServiceConsumerDefinition.GetInProcessServiceConsumers(this).Any(d => string.Compare(d.Name, args.Value, true) == 0);
            }
            else
            {
                args.IsValid = !InProcessServiceConsumerDefinition.GetInProcessServiceConsumers(this).Any(d => d.Id != Definition.Id && string.Compare(d.Name, args.Value, true) == 0);
            }
        }

        /// <summary>
        /// Returns name unchanged if no consumer has it (ignoring case). Otherwise it returns the
        /// first free name with a counter appended: with 'Orders' and 'orders1' taken, the result
        /// is 'Orders2'.
        /// </summary>
        private string GetNewServiceConsumerName(string name)
        {
            var definitions = InProcessServiceConsumerDefinition.GetInProcessServiceConsumers(this);
            var counter = 0; string candidate = string.Empty;
            if (definitions.Any(d => string.Compare(d.Name, name, true) == 0))
            {
                do
                {
                    candidate = name + (++counter).ToString(CultureInfo.InvariantCulture);
                }
                while (definitions.FirstOrDefault(d => string.Compare(d.Name, candidate, true) == 0) != null);

            }
            else
            {
                candidate = name;
            }
            return candidate;
        }

        private void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            // An empty box leaves the stored name as it was.
            if (Definition != null && !string.IsNullOrEmpty(NameTextBox.Text))
            {
                Definition.Name = NameTextBox.Text;
            }
        }

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            OnRefresh(InProcessListenersDropDownList.SelectedValue);
        }

        /// <summary>
        /// Rebinds the listener list and tries to restore the previous selection. The selection
        /// handler runs again only when TrySetSelectedValue succeeds, so the definition picks up
        /// any renamed listener; otherwise the definition is left untouched.
        /// </summary>
        private void OnRefresh(string selectedValue)
        {
            var controlDb = InProcessListenersDropDownList;

            BindInProcessListeners(controlDb);

            if (InProcessListenersDropDownList.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && controlDb.TrySetSelectedValue(selectedValue))
            {
                OnInProcessListenersDropDownListSelectedIndexChanged(InProcessListenersDropDownList, EventArgs.Empty);
            }
        }

        private void BindInProcessListeners(ListBox inProcessListenersDropDownList)
        {
            // Cleared first so repeated binds do not duplicate items. Only listeners with the
            // execute bit are added, sorted by name, and the one whose name equals the
            // definition's FactoryName (case-sensitive) is preselected.
            inProcessListenersDropDownList.Items.Clear();
            foreach (WebServiceListenerDefinition service in WebServiceListenerDefinition.GetBrowsableWebServiceListeners(this).OrderBy(d => d.Name))
            {
                if (((int)service.AccessFlags & ExecuteAccessFlag) != 0)
                {
                    ListItem listItem = new ListItem(service.Name, service.Id.ToString());
                    inProcessListenersDropDownList.Items.Add(listItem);
                    if (Definition != null && service.Name == Definition.FactoryName)
                    {
                        listItem.Selected = true;
                    }
                }
            }
        }
    }
}
