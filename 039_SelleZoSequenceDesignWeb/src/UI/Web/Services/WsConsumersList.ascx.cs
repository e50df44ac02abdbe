/*
 * Lists the stored web service consumer definitions in a list box and lets the user add, edit,
 * remove or refresh them. The selected definition's name, the list height and a one-time setup
 * flag live in ViewState, so they survive postbacks. The first OnPreRender binds the list, selects
 * an item and sets up the buttons according to table permission. Every later selection change,
 * whether from the user or from a button handler, goes through
 * OnWsConsumersDropDownListSelectedIndexChanged. That handler updates SelectedDefinitionName and
 * raises the SelectedFactoryChanged event of IDynamicProxyFactoryListEditor.
 */
namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
	using System;
	using System.Web;
	using System.ComponentModel.Design;

	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;

	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Web;
	using SelleZo.Sequence.Web.Services;

	using SelleZo.Sequence.Design.Web.UI.Dynamic;

	public class WsConsumersList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
	{
		/// <summary>
		/// Key under which SelectedFactoryChanged handlers are stored in the control's Events list.
		/// </summary>
		private static readonly object eventSelectedFactoryChanged = new object();

		/// <summary>
		/// The Add dialog's ClientValueControl points at this field, and OnAddButtonClick passes
		/// its value to OnRefresh so the new entry gets selected.
		/// </summary>
		protected HiddenField NewWsConsumerHiddenField;
		protected ListBox WsConsumersDropDownList;
		protected Button AddButton;
		protected Button EditButton;
		protected Button RemoveButton;
		protected Button RefreshButton;

		public override Guid SystemTableId
		{
			get { return WebServiceConsumerSystemDefinitionObject.TableDataSourceGuid; }
		}
		/// <summary>
		/// BindWsConsumers marks the item whose Name equals this value as selected, which keeps the
		/// selection across rebinds.
		/// </summary>
		public string SelectedDefinitionName
		{
			get { return ViewState.Get<string>("SelectedDefinitionName"); }
			set { ViewState.Set<string>("SelectedDefinitionName", value); }
		}
		/// <summary>
		/// Looked up again on every read, and null when no name is stored.
		/// </summary>
		public WebServiceConsumerDefinition SelectedDefinition
		{
			get
			{
				string selectedDefinitionName = SelectedDefinitionName;
				if (!string.IsNullOrEmpty(selectedDefinitionName))
				{
					return WebServiceConsumerDefinition.GetWebServiceConsumer(this, selectedDefinitionName);
				}
				return null;
			}
		}
		public Unit Height
		{
			// Defaults to 350 pixels and is copied onto the list box only during the first
			// OnPreRender.
			get { return ViewState.Get<Unit>("Height", Unit.Pixel(350)); }
			set { ViewState.Set<Unit>("Height", value); }
		}
		/// <summary>
		/// Guards the one-time setup in OnPreRender.
		/// </summary>
		public bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		/// <summary>
		/// Handlers attached in code are not kept between requests, so they are wired again on
		/// every load.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			AddButton.Click += OnAddButtonClick;
			EditButton.Click += OnEditButtonClick;
			RemoveButton.Click += OnRemoveButtonClick;
			RefreshButton.Click += OnRefreshButtonClick;

			WsConsumersDropDownList.SelectedIndexChanged += OnWsConsumersDropDownListSelectedIndexChanged;
		}
		protected override void OnPreRender(EventArgs e)
		{
			ListBox wsConsumersDropDownList = WsConsumersDropDownList;
			this.RegisterControlOnClient(wsConsumersDropDownList);
			this.RegisterControlOnClient(NewWsConsumerHiddenField);

			ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnWsConsumersDropDownListInit();", true);
			Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

			if (!Initialized)
			{
				wsConsumersDropDownList.Height = Height;

				// If the stored name matches an item, binding already selects it; otherwise the
				// first item is chosen below. The handler is then called directly so the name,
				// buttons and event stay in step.
				BindWsConsumers(wsConsumersDropDownList);
				if (wsConsumersDropDownList.Items.Count > 0)
				{
					if (wsConsumersDropDownList.SelectedIndex == -1)
					{
						wsConsumersDropDownList.SelectedIndex = 0;
					}
					OnWsConsumersDropDownListSelectedIndexChanged(wsConsumersDropDownList, EventArgs.Empty);
				}

				// Only write access gets the Add dialog in new mode; any other access disables all
				// three editing buttons.
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					WsConsumerWizardOptions options = new WsConsumerWizardOptions(this);
					options.ClientValueControl = NewWsConsumerHiddenField.ID;
					options.IsNew = true;

					AddButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
				}
				else
				{
					AddButton.Enabled = false;
					EditButton.Enabled = false;
					RemoveButton.Enabled = false;
				}

				Initialized = true;
			}

			// Runs on every request, so Edit and Remove stay disabled whenever nothing is
			// selected, even with write access.
			if (wsConsumersDropDownList.SelectedIndex == -1)
			{
				RemoveButton.Enabled = false;
				EditButton.Enabled = false;
			}

			base.OnPreRender(e);
		}

		/// <summary>
		/// Item values are consumer Ids from BindWsConsumers, so they parse as Guids. The event is
		/// raised even when the name has not changed.
		/// </summary>
		protected void OnWsConsumersDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			string selectedWsConsumerId = WsConsumersDropDownList.SelectedValue;
			if (!string.IsNullOrEmpty(selectedWsConsumerId))
			{
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					RemoveButton.Enabled = true;
					EditButton.Enabled = true;

					WsConsumerWizardOptions options = new WsConsumerWizardOptions(this);
					// The Edit dialog reports back through the list box itself.
					options.ClientValueControl = WsConsumersDropDownList.ID;

					EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
				}

				WebServiceConsumerDefinition wsConsumer = WebServiceConsumerDefinition.GetWebServiceConsumer(this, new Guid(selectedWsConsumerId));
				if (wsConsumer != null && SelectedDefinitionName != wsConsumer.Name)
				{
					SelectedDefinitionName = wsConsumer.Name;
				}
			}
			else
			{
				SelectedDefinitionName = null;
			}

			OnSelectedFactoryChanged();
		}
		private void OnAddButtonClick(object sender, EventArgs e)
		{
			OnRefresh(NewWsConsumerHiddenField.Value);
		}
		private void OnEditButtonClick(object sender, EventArgs e)
		{
			OnRefresh(WsConsumersDropDownList.SelectedValue);
		}
		private void OnRefreshButtonClick(object sender, EventArgs e)
		{
			OnRefresh(WsConsumersDropDownList.SelectedValue);
		}
		/// <summary>
		/// After rebinding, the given value is selected if it is present. The handler runs only
		/// when TrySetSelectedValue succeeds; otherwise the selection made during binding stays
		/// without raising the event.
		/// </summary>
		private void OnRefresh(string selectedValue)
		{
			ListBox wsConsumersDropDownList = WsConsumersDropDownList;

			BindWsConsumers(wsConsumersDropDownList);
			if (wsConsumersDropDownList.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && wsConsumersDropDownList.TrySetSelectedValue(selectedValue))
			{
				OnWsConsumersDropDownListSelectedIndexChanged(wsConsumersDropDownList, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Moves the selection to the previous item. With items A, B, C and C selected, index 2
		/// becomes 1, so B is selected. With A selected, index -1 becomes 0 because Items.Count is
		/// still the count before rebinding. Deleting the only item leaves -1, and the handler then
		/// clears the name.
		/// </summary>
		private void OnRemoveButtonClick(object sender, EventArgs e)
		{
			ListBox wsConsumersDropDownList = WsConsumersDropDownList;

			string selectedWsConsumerId = wsConsumersDropDownList.SelectedValue;
			if (!string.IsNullOrEmpty(selectedWsConsumerId))
			{
				int selectedIndex = wsConsumersDropDownList.SelectedIndex;
				DeleteSystemDefinitionObject(new Guid(selectedWsConsumerId));
				selectedIndex--;
				if (selectedIndex == -1 && wsConsumersDropDownList.Items.Count > 1)
				{
					selectedIndex = 0;
				}
				BindWsConsumers(wsConsumersDropDownList);
				wsConsumersDropDownList.SelectedIndex = selectedIndex;

				OnWsConsumersDropDownListSelectedIndexChanged(wsConsumersDropDownList, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each item shows "Name (DiscoveryUrl)" and carries the consumer Id as its value.
		/// </summary>
		private void BindWsConsumers(ListBox wsConsumersDropDownList)
		{
			wsConsumersDropDownList.Items.Clear();

			foreach (WebServiceConsumerDefinition wsConsumer in WebServiceConsumerDefinition.GetWebServiceConsumers(this))
			{
				ListItem listItem = new ListItem(wsConsumer.Name + " (" + wsConsumer.DiscoveryUrl + ")", wsConsumer.Id.ToString());
				wsConsumersDropDownList.Items.Add(listItem);

				if (wsConsumer.Name == SelectedDefinitionName)
				{
					listItem.Selected = true;
				}
			}
		}

		#region IDynamicProxyFactoryListEditor Members

		string IDynamicProxyFactoryListEditor.SelectedFactoryName
		{
			get { return SelectedDefinitionName; }
			set { SelectedDefinitionName = value; }
		}
		/// <summary>
		/// Empty string when no definition is selected.
		/// </summary>
		string IDynamicProxyFactoryListEditor.SelectedFactoryHash
		{
			get
			{
				WebServiceConsumerDefinition wsConsumer = SelectedDefinition;
				if (wsConsumer != null)
				{
					return wsConsumer.HashString;
				}
				return string.Empty;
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
		event EventHandler IDynamicProxyFactoryListEditor.SelectedFactoryChanged
		{
			add { Events.AddHandler(eventSelectedFactoryChanged, value); }
			remove { Events.RemoveHandler(eventSelectedFactoryChanged, value); }
		}

		#endregion
	}
}
