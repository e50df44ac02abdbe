/*
 * Holds the list-box behaviour shared by the consumer lists, while each derived control supplies
 * its list box, buttons and hidden field, its wizard options and its consumer lookups through the
 * abstract members. The selection is remembered by consumer name in view state: BindConsumers
 * preselects by that name, and each path that changes the selection ends in
 * OnConsumersListBoxSelectedIndexChanged, which sets the Edit dialog link, stores the name and
 * raises SelectedFactoryChanged. OnLoad wires the events on every request; OnPreRender binds the
 * list and sets up the buttons only once, guarded by Initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// The list of WCF or REST service consumers with add, edit, remove and refresh, as the web
	/// service and in-process consumer lists have it; a derived list gives its controls, its
	/// consumers and its wizard. Through IDynamicProxyFactoryListEditor it reports the selected
	/// consumer's name and hash to the host.
	/// </summary>
	public abstract class ConsumersListBase : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
	{
		/// <summary>
		/// Static key into the Events list under which SelectedFactoryChanged handlers are stored.
		/// </summary>
		private static readonly object eventSelectedFactoryChanged = new object();

		public string SelectedDefinitionName
		{
			// Kept across postbacks; the host also reads and sets the selected factory through
			// this name.
			get { return ViewState.Get<string>("SelectedDefinitionName"); }
			set { ViewState.Set<string>("SelectedDefinitionName", value); }
		}

		/// <summary>
		/// Looked up by name on every read, so it is null once the consumer is deleted or renamed.
		/// </summary>
		public abstract ServiceConsumerDefinition SelectedDefinition { get; }

		public Unit Height
		{
			// 350 pixels unless set; applied only during the first render.
			get { return ViewState.Get<Unit>("Height", Unit.Pixel(350)); }
			set { ViewState.Set<Unit>("Height", value); }
		}

		public bool Initialized
		{
			// False until the first PreRender completes, so the one-time setup there is skipped on
			// later postbacks.
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		/// <summary>
		/// The View members must return the derived control's own child controls; OnLoad already
		/// attaches handlers to them.
		/// </summary>
		protected abstract ListBox ViewConsumersListBox { get; }

		protected abstract Button ViewAddButton { get; }

		protected abstract Button ViewEditButton { get; }

		protected abstract Button ViewRemoveButton { get; }

		protected abstract Button ViewRefreshButton { get; }

		protected abstract HiddenField ViewNewConsumerHiddenField { get; }

		/// <summary>
		/// Called again for each add or edit link; the base then sets ClientValueControl on the
		/// returned object, and IsNew for the add link.
		/// </summary>
		protected abstract WcfConsumerWizardOptions CreateConsumerWizardShowDialogOptions();

		/// <summary>
		/// BindConsumers orders the result by Name, so the order returned here does not matter.
		/// </summary>
		protected abstract IEnumerable<ServiceConsumerDefinition> GetConsumerDefinitions();

		/// <summary>
		/// A null result makes the selection handler keep the previous name.
		/// </summary>
		protected abstract ServiceConsumerDefinition GetConsumerDefinition(Guid definitionId);

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Attached on each load, since handlers added in code are lost between requests and
			// the click events fire after Load.
			ViewAddButton.Click += OnAddButtonClick;
			ViewEditButton.Click += OnEditButtonClick;
			ViewRemoveButton.Click += OnRemoveButtonClick;
			ViewRefreshButton.Click += OnRefreshButtonClick;

			ViewConsumersListBox.SelectedIndexChanged += OnConsumersListBoxSelectedIndexChanged;
		}

		protected override void OnPreRender(EventArgs e)
		{
			ListBox consumersListBox = ViewConsumersListBox;
			this.RegisterControlOnClient(consumersListBox);
			this.RegisterControlOnClient(ViewNewConsumerHiddenField);

			// The fixed key lets the script be registered once per page however often this runs.
			ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnConsumersDropDownListInit();", true);
			Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

			if (!Initialized)
			{
				consumersListBox.Height = Height;

				// Binding before the check lets the remembered name preselect an item; the first
				// item is chosen only when none matched, and the handler call then makes the name,
				// buttons and host event agree.
				BindConsumers(consumersListBox);
				if (consumersListBox.Items.Count > 0)
				{
					if (consumersListBox.SelectedIndex == -1)
					{
						consumersListBox.SelectedIndex = 0;
					}
					OnConsumersListBoxSelectedIndexChanged(consumersListBox, EventArgs.Empty);
				}

				// Only users who may change the table get the editing buttons.
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					WcfConsumerWizardOptions options = CreateConsumerWizardShowDialogOptions();
					options.ClientValueControl = ViewNewConsumerHiddenField.ID;
					// The add dialog reports through the hidden field, whose value
					// OnAddButtonClick passes on to OnRefresh.
					options.IsNew = true;

					ViewAddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
				}
				else
				{
					ViewAddButton.Enabled = false;
					ViewEditButton.Enabled = false;
					ViewRemoveButton.Enabled = false;
				}

				Initialized = true;
			}

			// Checked on every render, so a request that ends with nothing selected disables Edit
			// and Remove even under write access.
			if (consumersListBox.SelectedIndex == -1)
			{
				ViewRemoveButton.Enabled = false;
				ViewEditButton.Enabled = false;
			}

			base.OnPreRender(e);
		}

		protected void OnConsumersListBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// The item value is the consumer's Guid string, set in BindConsumers.
			string selectedConsumerId = ViewConsumersListBox.SelectedValue;
			if (!string.IsNullOrEmpty(selectedConsumerId))
			{
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					ViewRemoveButton.Enabled = true;
					ViewEditButton.Enabled = true;

					WcfConsumerWizardOptions options = CreateConsumerWizardShowDialogOptions();
					// The edit dialog is tied to the list box, and so to the selected consumer's
					// id.
					options.ClientValueControl = ViewConsumersListBox.ID;

					ViewEditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
				}

				// Written only when the name differs; an id that no longer resolves leaves the old
				// name.
				ServiceConsumerDefinition consumer = GetConsumerDefinition(new Guid(selectedConsumerId));
				if (consumer != null && SelectedDefinitionName != consumer.Name)
				{
					SelectedDefinitionName = consumer.Name;
				}
			}
			else
			{
				SelectedDefinitionName = null;
			}

			// Fires whenever this handler runs, changed name or not.
			OnSelectedFactoryChanged();
		}

		private void OnAddButtonClick(object sender, EventArgs e)
		{
			OnRefresh(ViewNewConsumerHiddenField.Value);
		}

		private void OnEditButtonClick(object sender, EventArgs e)
		{
			OnRefresh(ViewConsumersListBox.SelectedValue);
		}

		private void OnRefreshButtonClick(object sender, EventArgs e)
		{
			OnRefresh(ViewConsumersListBox.SelectedValue);
		}

		private void OnRefresh(string selectedValue)
		{
			ListBox consumersListBox = ViewConsumersListBox;

			BindConsumers(consumersListBox);
			// A value missing from the list leaves the name-based selection from binding in place
			// and raises no event.
			if (consumersListBox.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && consumersListBox.TrySetSelectedValue(selectedValue))
			{
				OnConsumersListBoxSelectedIndexChanged(consumersListBox, EventArgs.Empty);
			}
		}

		/// <summary>
		/// After a delete the previous item is selected, or the first when the first was removed.
		/// </summary>
		private void OnRemoveButtonClick(object sender, EventArgs e)
		{
			ListBox consumersListBox = ViewConsumersListBox;

			string selectedConsumerId = consumersListBox.SelectedValue;
			if (!string.IsNullOrEmpty(selectedConsumerId))
			{
				int selectedIndex = consumersListBox.SelectedIndex;
				DeleteSystemDefinitionObject(new Guid(selectedConsumerId));
				// Items.Count below still counts the deleted item. Removing index 1 of 4 selects
				// index 0; removing index 0 of 2 gives -1 and then 0; removing the only item
				// leaves -1 and clears the remembered name.
				selectedIndex--;
				if (selectedIndex == -1 && consumersListBox.Items.Count > 1)
				{
					selectedIndex = 0;
				}
				BindConsumers(consumersListBox);
				consumersListBox.SelectedIndex = selectedIndex;

				OnConsumersListBoxSelectedIndexChanged(consumersListBox, EventArgs.Empty);
			}
		}

		private void BindConsumers(ListBox consumersListBox)
		{
			consumersListBox.Items.Clear();

			foreach (ServiceConsumerDefinition consumer in GetConsumerDefinitions().OrderBy(d => d.Name))
			{
				// The text is the name followed by the discovery URL in parentheses, and the value
				// is the Guid string; preselection compares names case-sensitively.
				ListItem listItem = new ListItem(consumer.Name + " (" + consumer.DiscoveryUrl + ")", consumer.Id.ToString());
				consumersListBox.Items.Add(listItem);

				if (consumer.Name == SelectedDefinitionName)
				{
					listItem.Selected = true;
				}
			}
		}

		private void OnSelectedFactoryChanged()
		{
			EventHandler selectedFactoryChanged = (EventHandler)Events[eventSelectedFactoryChanged];
			if (selectedFactoryChanged != null)
			{
				selectedFactoryChanged(this, EventArgs.Empty);
			}
		}

		#region IDynamicProxyFactoryListEditor Members

		string IDynamicProxyFactoryListEditor.SelectedFactoryName
		{
			// Setting it changes only the remembered name; the list box follows at its next
			// rebind.
			get { return SelectedDefinitionName; }
			set { SelectedDefinitionName = value; }
		}

		string IDynamicProxyFactoryListEditor.SelectedFactoryHash
		{
			get
			{
				// Empty when nothing is selected or the consumer is gone; otherwise the consumer's
				// own HashString.
				ServiceConsumerDefinition consumer = SelectedDefinition;
				return consumer != null ? consumer.HashString : string.Empty;
			}
		}

		event EventHandler IDynamicProxyFactoryListEditor.SelectedFactoryChanged
		{
			add { Events.AddHandler(eventSelectedFactoryChanged, value); }
			remove { Events.RemoveHandler(eventSelectedFactoryChanged, value); }
		}

		#endregion
	}
}
