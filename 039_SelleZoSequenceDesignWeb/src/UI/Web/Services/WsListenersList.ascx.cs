/*
 * Fills a list box with the browsable web service listeners, sorted by name, and remembers the
 * choice by listener name in view state. The first render binds the list, selects the stored name
 * or else the first item, and raises a selection change so the host sees a choice at once. Refresh
 * rebinds and raises the change again only when the earlier item is still there. Each change
 * resolves the listener by its id and fires SelectedFactoryChanged, after which the host reads the
 * name and hash.
 */
namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
	using System;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using SelleZo.Sequence.Web.Services;

	using SelleZo.Sequence.Design.Web.UI.Dynamic;

	/// <summary>
	/// The list of the browsable web service listeners to pick one from, with refresh; through
	/// IDynamicProxyFactoryListEditor it reports the selected listener's name and hash to the host.
	/// The web service listener activity wizards use it. Listeners are added and edited on their own
	/// table pages.
	/// </summary>
	public class WsListenersList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
	{
		/// <summary>
		/// Key into the control's Events list for the explicitly implemented SelectedFactoryChanged
		/// event.
		/// </summary>
		private static readonly object eventSelectedFactoryChanged = new object();

		protected ListBox WsListenersDropDownList;
		protected Button RefreshButton;

		/// <summary>
		/// The web service listeners' table (the id 079 reads them from).
		/// </summary>
		public override Guid SystemTableId
		{
			get { return new Guid("5b0c8f2e-4d7a-4c61-9e3b-a2f1d6c84e17"); }
		}

		public string SelectedDefinitionName
		{
			get { return ViewState.Get<string>("SelectedDefinitionName"); }
			set { ViewState.Set<string>("SelectedDefinitionName", value); }
		}

		public WebServiceListenerDefinition SelectedDefinition
		{
			get
			{
				// Resolved by name on every read, so it yields the current definition of that
				// name, or null when none is chosen.
				string selectedDefinitionName = SelectedDefinitionName;
				if (!string.IsNullOrEmpty(selectedDefinitionName))
				{
					return WebServiceListenerDefinition.GetWebServiceListener(this, selectedDefinitionName);
				}
				return null;
			}
		}

		public Unit Height
		{
			// 350 pixels unless set; applied to the list box only on the first render.
			get { return ViewState.Get<Unit>("Height", Unit.Pixel(350)); }
			set { ViewState.Set<Unit>("Height", value); }
		}

		public bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Handlers are attached on every load because event wiring does not survive postbacks.
			RefreshButton.Click += OnRefreshButtonClick;
			WsListenersDropDownList.SelectedIndexChanged += OnWsListenersDropDownListSelectedIndexChanged;
		}

		protected override void OnPreRender(EventArgs e)
		{
			ListBox listBox = WsListenersDropDownList;
			this.RegisterControlOnClient(listBox);

			ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnWsListenersDropDownListInit();", true);

			// The list is bound once; later postbacks rely on the list box's view state.
			if (!Initialized)
			{
				listBox.Height = Height;

				BindWsListeners(listBox);
				if (listBox.Items.Count > 0)
				{
					if (listBox.SelectedIndex == -1)
					{
						listBox.SelectedIndex = 0;
					}
					// Raised even when the host preset nothing, so it always learns the default
					// selection.
					OnWsListenersDropDownListSelectedIndexChanged(listBox, EventArgs.Empty);
				}

				Initialized = true;
			}

			base.OnPreRender(e);
		}

		protected void OnWsListenersDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			string selectedId = WsListenersDropDownList.SelectedValue;
			if (!string.IsNullOrEmpty(selectedId))
			{
				WebServiceListenerDefinition listener = WebServiceListenerDefinition.GetWebServiceListener(this, new Guid(selectedId));
				// Item values are listener ids as strings, so the Guid parse holds for bound
				// items; the stored name is only replaced when it differs.
				if (listener != null && SelectedDefinitionName != listener.Name)
				{
					SelectedDefinitionName = listener.Name;
				}
			}

			// Fired whether or not the name changed, including from the first render and from
			// refresh.
			OnSelectedFactoryChanged();
		}

		private void OnRefreshButtonClick(object sender, EventArgs e)
		{
			ListBox listBox = WsListenersDropDownList;
			string selectedValue = listBox.SelectedValue;

			BindWsListeners(listBox);
			// When the earlier listener is gone TrySetSelectedValue fails, no change is raised,
			// and the selection is whatever the rebinding preselected.
			if (listBox.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && listBox.TrySetSelectedValue(selectedValue))
			{
				OnWsListenersDropDownListSelectedIndexChanged(listBox, EventArgs.Empty);
			}
		}

		private void BindWsListeners(ListBox listBox)
		{
			listBox.Items.Clear();

			foreach (WebServiceListenerDefinition listener in WebServiceListenerDefinition.GetBrowsableWebServiceListeners(this).OrderBy(d => d.Name))
			{
				ListItem listItem = new ListItem(listener.Name, listener.Id.ToString());
				listBox.Items.Add(listItem);

				// Preselects by name, so a selection survives rebinding even though items carry
				// ids.
				if (listener.Name == SelectedDefinitionName)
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
			get { return SelectedDefinitionName; }
			set { SelectedDefinitionName = value; }
		}

		string IDynamicProxyFactoryListEditor.SelectedFactoryHash
		{
			get
			{
				WebServiceListenerDefinition listener = SelectedDefinition;
				// An empty string, not null, when nothing is selected or the name no longer
				// resolves.
				return listener != null ? listener.HashString : string.Empty;
			}
		}

		event EventHandler IDynamicProxyFactoryListEditor.SelectedFactoryChanged
		{
			add { Events.AddHandler(eventSelectedFactoryChanged, value); }
			remove { Events.RemoveHandler(eventSelectedFactoryChanged, value); }
		}

		#endregion
	}

	/// <summary>
	/// Opens the listeners' picker dialog (the web service listener editors' property grid item).
	/// </summary>
	[Serializable]
	public class WsListenersWizardOptions : ShowModalDialogOptions
	{
		internal WsListenersWizardOptions(Control owner, string query)
			: base(owner, query)
		{
		}

		public WsListenersWizardOptions(Control owner)
			: base(owner)
		{
			// A fixed dialog page of 650 by 540 pixels, without scrolling or status bar.
			Url = "~/Web/UI/Web/Services/WsListenersWizard.aspx";
			Width = Unit.Pixel(650);
			Height = Unit.Pixel(540);
			Scrollable = false;
			ShowStatusBar = false;
		}
	}
}
