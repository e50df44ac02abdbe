/*
 * Shows the external assemblies in a list box and lets users with write permission open the add or
 * edit dialog, delete the selected assembly or reload the list. The selection is remembered by
 * name in view state: BindExternalAssemblies reselects by that name on each rebind, and every path
 * that changes the selection ends in OnExternalAssembliesDropDownListSelectedIndexChanged, which
 * stores the name, sets up the edit dialog and the buttons, and raises SelectedFactoryChanged.
 * OnLoad hooks the events on every request, and the first PreRender does the one-time setup
 * guarded by Initialized.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
	/// <summary>
	/// The list of external assemblies with add, edit, remove and refresh; through
	/// IDynamicProxyFactoryListEditor it reports the selected assembly's name and hash to the host.
	/// </summary>
	public class ExternalAssembliesList : SystemDefinitionObjectUserControl<ISystemDefinitionObject>, IDynamicProxyFactoryListEditor
	{
		/// <summary>
		/// Key into the control's Events list for SelectedFactoryChanged handlers; being static, it
		/// is one key shared by all instances.
		/// </summary>
		private static readonly object eventSelectedFactoryChanged = new object();

		protected HiddenField NewExternalAssemblyHiddenField;
		protected ListBox ExternalAssembliesDropDownList;
		protected Button AddButton;
		protected Button EditButton;
		protected Button RemoveButton;
		protected Button RefreshButton;

		public override Guid SystemTableId
		{
			get { return ExternalAssemblyDefinition.TableDataSourceGuid; }
		}

		public string SelectedDefinitionName
		{
			// Kept in view state across postbacks; the host reads this name, not the id, as the
			// selected factory.
			get { return ViewState.Get<string>("SelectedDefinitionName"); }
			set { ViewState.Set<string>("SelectedDefinitionName", value); }
		}

		public ExternalAssemblyDefinition SelectedDefinition
		{
			get
			{
				// Each read reloads the table and looks up the name case-insensitively, so the
				// result is null once the assembly is deleted or renamed.
				string selectedDefinitionName = SelectedDefinitionName;
				if (!string.IsNullOrEmpty(selectedDefinitionName))
				{
					return ExternalAssemblyDefinition.GetExternalService(this, selectedDefinitionName);
				}
				return null;
			}
		}

		public Unit Height
		{
			// 350 pixels unless set; it is applied to the list box only during the first render.
			get { return ViewState.Get<Unit>("Height", Unit.Pixel(350)); }
			set { ViewState.Set<Unit>("Height", value); }
		}

		public bool Initialized
		{
			// False until the first PreRender finishes, so the binding and button setup there runs
			// once and is skipped on later postbacks.
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Wired on every load because handlers attached in code do not survive a postback; the
			// click and selection events are raised after Load.
			AddButton.Click += OnAddButtonClick;
			EditButton.Click += OnEditButtonClick;
			RemoveButton.Click += OnRemoveButtonClick;
			RefreshButton.Click += OnRefreshButtonClick;

			ExternalAssembliesDropDownList.SelectedIndexChanged += OnExternalAssembliesDropDownListSelectedIndexChanged;
		}

		protected override void OnPreRender(EventArgs e)
		{
			ListBox listBox = ExternalAssembliesDropDownList;
			this.RegisterControlOnClient(listBox);
			this.RegisterControlOnClient(NewExternalAssemblyHiddenField);

			// Registered on every render; the fixed key means a second registration on the same
			// page is ignored.
			ScriptManager.RegisterStartupScript(Page, typeof(Control), "AllowDblClick", "OnExternalAssembliesDropDownListInit();", true);
			Page.ClientScript.RegisterShowModalDialogScriptBlock(this);

			if (!Initialized)
			{
				listBox.Height = Height;

				// Binding first lets the remembered name preselect an item, and only when none
				// matches is the first item chosen. The selection handler then runs, so the name,
				// the buttons and the host event all agree with the list.
				BindExternalAssemblies(listBox);
				if (listBox.Items.Count > 0)
				{
					if (listBox.SelectedIndex == -1)
					{
						listBox.SelectedIndex = 0;
					}
					OnExternalAssembliesDropDownListSelectedIndexChanged(listBox, EventArgs.Empty);
				}

				// Without write access all three editing buttons stay disabled, and the selection
				// handler enables Edit and Remove only under write access.
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					var options = new ExternalAssemblyWizardOptions(this);
					options.ClientValueControl = NewExternalAssemblyHiddenField.ID;
					// The add dialog gets the hidden field as its value control; OnAddButtonClick
					// later takes that field's value as the id to select.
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

			// Runs on every render, so a request that ends with nothing selected, such as removing
			// the last item, also disables Edit and Remove.
			if (listBox.SelectedIndex == -1)
			{
				RemoveButton.Enabled = false;
				EditButton.Enabled = false;
			}

			base.OnPreRender(e);
		}

		protected void OnExternalAssembliesDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			// The value is the item's Guid string, set in BindExternalAssemblies.
			string selectedId = ExternalAssembliesDropDownList.SelectedValue;
			if (!string.IsNullOrEmpty(selectedId))
			{
				if (PermissionAccess == TablePermissionAccess.Write)
				{
					RemoveButton.Enabled = true;
					EditButton.Enabled = true;

					var options = new ExternalAssemblyWizardOptions(this);
					// The edit dialog gets the list box as its value control, so it is tied to the
					// selected item's id.
					options.ClientValueControl = ExternalAssembliesDropDownList.ID;

					EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
				}

				// The name is found by id and written only when it differs; an id no longer in the
				// table leaves the old name in place.
				ExternalAssemblyDefinition definition = ExternalAssemblyDefinition.GetExternalService(this, new Guid(selectedId));
				if (definition != null && SelectedDefinitionName != definition.Name)
				{
					SelectedDefinitionName = definition.Name;
				}
			}
			else
			{
				SelectedDefinitionName = null;
			}

			// Raised on every call, even when the remembered name did not change.
			OnSelectedFactoryChanged();
		}

		private void OnAddButtonClick(object sender, EventArgs e)
		{
			// An empty field only rebinds the list, keeping the selection by remembered name.
			OnRefresh(NewExternalAssemblyHiddenField.Value);
		}

		private void OnEditButtonClick(object sender, EventArgs e)
		{
			OnRefresh(ExternalAssembliesDropDownList.SelectedValue);
		}

		private void OnRefreshButtonClick(object sender, EventArgs e)
		{
			OnRefresh(ExternalAssembliesDropDownList.SelectedValue);
		}

		private void OnRefresh(string selectedValue)
		{
			ListBox listBox = ExternalAssembliesDropDownList;

			BindExternalAssemblies(listBox);
			// If the value is not in the list, the selection made by name during binding stays,
			// and no change event is raised.
			if (listBox.Items.Count > 0 && !string.IsNullOrEmpty(selectedValue) && listBox.TrySetSelectedValue(selectedValue))
			{
				OnExternalAssembliesDropDownListSelectedIndexChanged(listBox, EventArgs.Empty);
			}
		}

		private void OnRemoveButtonClick(object sender, EventArgs e)
		{
			ListBox listBox = ExternalAssembliesDropDownList;

			string selectedId = listBox.SelectedValue;
			if (!string.IsNullOrEmpty(selectedId))
			{
				int selectedIndex = listBox.SelectedIndex;
				DeleteSystemDefinitionObject(new Guid(selectedId));
				// Items.Count below is still the count from before the rebind. Deleting index 2 of
				// 3 selects index 1; deleting index 0 of 3 gives -1 and then 0; deleting the only
				// item leaves -1, so nothing is selected and the name is cleared.
				selectedIndex--;
				if (selectedIndex == -1 && listBox.Items.Count > 1)
				{
					selectedIndex = 0;
				}
				BindExternalAssemblies(listBox);
				listBox.SelectedIndex = selectedIndex;

				OnExternalAssembliesDropDownListSelectedIndexChanged(listBox, EventArgs.Empty);
			}
		}

		private void BindExternalAssemblies(ListBox listBox)
		{
			listBox.Items.Clear();

			// The definitions already arrive sorted by fldName and are ordered by Name again here;
			// the name test for preselection is case-sensitive.
			foreach (ExternalAssemblyDefinition definition in ExternalAssemblyDefinition.GetExternalServices(this).OrderBy(d => d.Name))
			{
				ListItem listItem = new ListItem(definition.Name, definition.Id.ToString());
				listBox.Items.Add(listItem);

				if (definition.Name == SelectedDefinitionName)
				{
					listItem.Selected = true;
				}
			}
		}

		private void OnSelectedFactoryChanged()
		{
			// The handler list is read when the event is raised, so handlers added through the
			// interface event receive this control as sender.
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
				ExternalAssemblyDefinition definition = SelectedDefinition;
				// Empty when nothing is selected or the assembly no longer exists; otherwise the
				// Base64 MD5 of its current bytes.
				return definition != null ? definition.HashString : string.Empty;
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
