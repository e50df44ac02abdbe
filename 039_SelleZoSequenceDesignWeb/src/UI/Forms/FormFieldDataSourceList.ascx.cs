/*
 * A user control where the designer picks a table for a list field's data source, of user, system
 * or external type. On the first pre-render it looks up the stored TableName as an entity query
 * and classifies it by namespace. It then selects the matching radio button and fills the matching
 * table list. Later postbacks skip this because Initialized is kept in view state. When
 * IsFieldComboDataSource is set, picking a table, or pressing refresh for an external name, loads
 * the entity's properties into the key and display drop-downs. The hosting wizard calls
 * UpdateDataSource to turn the current selection into EntityName, TableAlias, TableId and
 * TableName.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.Web;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Data.DataSources;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	public partial class FormFieldDataSourceList : SequenceUserControl
	{
		/// <summary>
		/// Padding source for list entries: the local name plus these dots is cut to exactly 34
		/// characters, so every table name starts at the same position. For example, "Orders"
		/// becomes "Orders" followed by 28 dots, then the table name. A local name longer than 34
		/// characters is truncated.
		/// </summary>
		private static string blankString = "".PadLeft(45, '.');
		/// <summary>
		/// The integer values, written as strings such as "1", are the radio button item values.
		/// They are set in OnPreRender, parsed back in OnRadioButtonListSelectedIndexChanged and
		/// compared in UpdateDataSource.
		/// </summary>
		enum TableType
		{
			User = 1,
			System,
			External,
		}

		#region Properties

		/// <summary>
		/// These values live in view state so they survive postbacks. The wizard sets TableName and
		/// the field names before the first render, and a non-empty TableName is what IsEditMode
		/// tests.
		/// </summary>
		public string TableName
		{
			get { return ViewState.Get<string>("TableName"); }
			set { ViewState.Set<string>("TableName", value); }
		}

		public string TableAlias
		{
			get { return ViewState.Get<string>("TableAlias"); }
			set { ViewState.Set<string>("TableAlias", value); }
		}

		public string TableFieldName
		{
			get { return ViewState.Get<string>("TableFieldName"); }
			set { ViewState.Set<string>("TableFieldName", value); }
		}

		public string TableValueFieldName
		{
			get { return ViewState.Get<string>("TableValueFieldName"); }
			set { ViewState.Set<string>("TableValueFieldName", value); }
		}

		public string TableSortFieldName
		{
			get { return ViewState.Get<string>("TableSortFieldName"); }
			set { ViewState.Set<string>("TableSortFieldName", value); }
		}

		public EntityName EntityName
		{
			get { return ViewState.Get<EntityName>("EntityName"); }
			set { ViewState.Set<EntityName>("EntityName", value); }
		}

		public bool IsEditMode
		{
			get { return !string.IsNullOrEmpty(TableName); }
		}

		public Guid TableId
		{
			get { return ViewState.Get<Guid>("TableId"); }
			set { ViewState.Set<Guid>("TableId", value); }
		}

		public bool IsFieldComboDataSource
		{
			get { return ViewState.Get<bool>("IsFieldComboDataSource"); }
			set { ViewState.Set<bool>("IsFieldComboDataSource", value); }
		}

		/// <summary>
		/// Read straight from the drop-down, so it is empty until LoadMembers has filled the list
		/// and an item is selected.
		/// </summary>
		public string KeyField
		{
			get
			{
				return keyMembersDropDown.SelectedValue;
			}
		}

		public string DisplayField
		{
			get
			{
				return displayMembersDropDown.SelectedValue;
			}
		}

		/// <summary>
		/// Resolved from the workflow engine on every access rather than cached.
		/// </summary>
		IEntityDataModelService EntityDataModelService
		{
			get { return WorkflowRuntime.Engine.GetService<IEntityDataModelService>(); }
		}

		IEntityModelWorkspace EntityModelWorkspace
		{
			get { return WorkflowRuntime.Engine.GetService<IEntityModelWorkspace>(); }
		}

		#endregion

		#region Override

		/// <summary>
		/// Guards the one-time setup in OnPreRender; it is kept in view state, so the setup runs
		/// once per control lifetime, not once per request.
		/// </summary>
		bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		/// <summary>
		/// The handlers are attached only if IsFieldComboDataSource is already true here.
		/// AutoPostBack makes a table pick post back at once, so its members can load.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			if (IsFieldComboDataSource)
			{
				UserTablesList.SelectedIndexChanged += new EventHandler(OnUserTablesListSelectedIndexChanged);
				SystemTablesList.SelectedIndexChanged += new EventHandler(OnSystemTablesListSelectedIndexChanged);
				refreshMembersButton.Click += new EventHandler(OnRefreshMembersButtonClick);
				UserTablesList.AutoPostBack = true;
				SystemTablesList.AutoPostBack = true;
				keyMembersRow.Visible = true;
				displayMembersRow.Visible = true;
			}

		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!Initialized)
			{
				TableType type = TableType.User;
				EntityQuery query = null;
				if (IsEditMode)
				{
					// If the name matches no query, the else branch treats TableName as a plain
					// alias with an empty id, and the type stays User.
					query = EntityQueryUtil.GetEntityQuery(TableName);
				}
				if (query != null)
				{
					type = GetTableType(query);
					EntityName = query.Name;
					TableAlias = EntityName.LocalName;
					TableId = EntityQueryUtil.GetTableId(query);
				}
				else
				{
					TableAlias = TableName;
					TableId = Guid.Empty;
				}
				// Selects the radio item whose value is the enum's integer, so the visible type
				// matches the table's namespace.
				switch (type)
				{
					case TableType.User:
						TableTypeRadioButtonList.TrySetSelectedValue("" + (int)TableType.User);
						break;
					case TableType.System:
						TableTypeRadioButtonList.TrySetSelectedValue("" + (int)TableType.System);
						break;
					case TableType.External:
						TableTypeRadioButtonList.TrySetSelectedValue("" + (int)TableType.External);
						break;
				}
				LoadControls(type);
				TableAliasTextBox.Text = TableAlias;
				// The hidden input carries the full entity name string, which UpdateDataSource
				// reads back for user and system tables.
				if (EntityName != default(EntityName))
				{
					TableIdTextBox.Value = EntityName.ToString();
				}

				Initialized = true;
			}

			// Registration runs on every render, not only the first, so the client script can
			// always find these controls.
			this.RegisterControlOnClient(TableAliasTextBox);
			this.RegisterControlOnClient(UserTablesList);
			this.RegisterControlOnClient(SystemTablesList);
			this.RegisterControlOnClient(EmptyPanel);
			this.RegisterControlOnClient(TableIdTextBox);
			this.RegisterControlOnClient(keyMembersDropDown);
			this.RegisterControlOnClient(displayMembersDropDown);
		}

		#endregion

		#region Events

		protected void OnRefreshMembersButtonClick(object sender, EventArgs e)
		{
			// An external table has no list to pick from, so its entity name is built from the
			// typed text.
			EntityName en = EntityQueryUtil.BuildExternalQuery(TableAliasTextBox.Text);
			LoadMembers(en);
		}

		protected void OnSystemTablesListSelectedIndexChanged(object sender, EventArgs e)
		{
			// List item values are full entity name strings, set in FillUserList and FillSysList,
			// and are handed to LoadMembers as they are.
			String entityNameString = ((ListBox)sender).SelectedValue;
			LoadMembers(entityNameString);
		}

		protected void OnUserTablesListSelectedIndexChanged(object sender, EventArgs e)
		{
			String entityNameString = ((ListBox)sender).SelectedValue;
			LoadMembers(entityNameString);
		}

		/// <summary>
		/// Switching type clears the alias, since a name chosen for one type does not belong to
		/// another, then rebuilds the lists for the new type.
		/// </summary>
		protected void OnRadioButtonListSelectedIndexChanged(object sender, EventArgs e)
		{
			TableAliasTextBox.Text = string.Empty;
			TableType type = (TableType)int.Parse(((ListControl)sender).SelectedValue);
			LoadControls(type);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Clears both drop-downs first, so a lookup that fails or finds nothing leaves them empty
		/// rather than stale. It resolves the data model by namespace, finds the query by local
		/// name and then its entity by element type. It adds each property to both lists, with the
		/// display name as text and the property name as value. A null at any step ends silently;
		/// an exception shows an error instead.
		/// </summary>
		void LoadMembers(EntityName en)
		{
			keyMembersDropDown.Items.Clear();
			displayMembersDropDown.Items.Clear();
			try
			{
				EntityDataModel dataModel = EntityDataModelService.GetDataModel(en.Namespace);
				if (dataModel != null)
				{
					var container = dataModel.EntityModelFactory.CreateBuilder().Container;
					var query = container.GetQuery(en.LocalName);
					if (query != null)
					{
						var entity = container.GetEntity(query.ElementType);
						if (entity != null)
						{
							foreach (var item in entity.Properties)
							{
								keyMembersDropDown.Items.Add(new ListItem(item.DisplayName, item.Name));
								displayMembersDropDown.Items.Add(new ListItem(item.DisplayName, item.Name));
							}
						}
					}
				}
			}
			catch
			{
				GetService<IUIService>().ShowError("The table is not exists");
			}
		}

		/// <summary>
		/// External is tested first, so a namespace that passes both the external and system checks
		/// counts as external. Anything else counts as user.
		/// </summary>
		private TableType GetTableType(EntityQuery query)
		{
			var nameSpace = query.Name.Namespace;
			if (nameSpace.IsExternalNamespace())
				return TableType.External;
			else if (nameSpace.IsSystemNamespace() || nameSpace.IsSystemInternalNamespace())
				return TableType.System;
			return TableType.User;
		}

		EntityDataSource GetEntityDataSource(IEnumerable<EntityNamespace> namespaces, string tableName)
		{
			foreach (var ns in namespaces)
			{
				var container = EntityModelWorkspace.GetContainer(ns);
				if (container != null)
				{
					var ds = container.DataSources.FirstOrDefault(d => string.Equals(d.Table, tableName, StringComparison.OrdinalIgnoreCase));
					if (ds != null)
						return ds;
				}
			}
			return null;
		}

		/// <summary>
		/// For external tables with member loading on, the refresh button appears and the alias box
		/// narrows from 480 to 390 pixels to make room. The member lists are cleared because they
		/// belonged to the previous choice. The alias box is read-only unless the type is external,
		/// since for user and system tables it is filled from the list. External tables have no
		/// list to fill.
		/// </summary>
		private void LoadControls(TableType tableType)
		{
			SystemTablesList.Visible = tableType == TableType.System;
			UserTablesList.Visible = tableType == TableType.User;

			if (tableType == TableType.External && IsFieldComboDataSource)
			{
				refreshMembersButton.Visible = true;
				TableAliasTextBox.Width = System.Web.UI.WebControls.Unit.Pixel(390);
			}
			else
			{
				refreshMembersButton.Visible = false;
				TableAliasTextBox.Width = System.Web.UI.WebControls.Unit.Pixel(480);
			}

			keyMembersDropDown.Items.Clear();
			displayMembersDropDown.Items.Clear();

			if (tableType != TableType.External)
				TableAliasTextBox.Attributes["readonly"] = "true";
			else
				TableAliasTextBox.Attributes.Remove("readonly");
			rfvTableAlias.ErrorMessage = tableType == TableType.External ? "Please type a table name" : "Please choose a table from the list";
			switch (tableType)
			{
				case TableType.User:
					FillUserList();
					break;
				case TableType.System:
					FillSysList();
					break;
			}
		}

		private void FillUserList()
		{
			// A list of pairs rather than a dictionary, so entries with identical text do not
			// collide. Each text is the padded local name plus the table name, and each value is
			// the full entity name. The entries are then sorted by text.
			var dic = new List<KeyValuePair<string, string>>();
			foreach (var ns in EntityDataModelService.GetUserNamespaces())
			{
				var container = EntityModelWorkspace.GetContainer(ns);
				if (container != null)
				{
					foreach (var query in container.Queries)
					{
						// Reference queries are skipped. Queries whose padded name and table
						// produce the same text are all kept as separate entries.
						if (!query.IsReference)
							dic.Add(new KeyValuePair<string, string>((query.Name.LocalName + blankString).Substring(0, 34) + query.DataSource.Table, query.Name.ToString()));
					}

				}
			}

			UserTablesList.DataSource = dic.OrderBy(q => q.Key);
			UserTablesList.DataTextField = "key";
			UserTablesList.DataValueField = "value";
			UserTablesList.DataBind();
			// In edit mode the stored entity is preselected, and its local name is shown only if
			// that entity is actually in the list.
			if (IsEditMode && EntityName != default(EntityName) && UserTablesList.TrySetSelectedValue(EntityName.ToString()))
			{
				TableAliasTextBox.Text = EntityName.LocalName;
			}
		}
		private void FillSysList()
		{
			// Unlike FillUserList this uses a Dictionary, so two queries that produce the same
			// padded text make Add throw.
			var dic = new Dictionary<string, string>();
			foreach (var ns in EntityDataModelService.GetSystemNamespaces())
			{
				var container = EntityModelWorkspace.GetContainer(ns);
				if (container != null)
				{
					foreach (var query in container.Queries)
					{
						if (!query.IsReference)
							dic.Add((query.Name.LocalName + blankString).Substring(0, 34) + query.DataSource.Table, query.Name.ToString());
					}

				}
			}

			SystemTablesList.DataSource = dic.OrderBy(q => q.Key);
			SystemTablesList.DataTextField = "key";
			SystemTablesList.DataValueField = "value";
			SystemTablesList.DataBind();

			if (IsEditMode && EntityName != default(EntityName) && SystemTablesList.TrySetSelectedValue(EntityName.ToString()))
			{
				TableAliasTextBox.Text = EntityName.LocalName;
			}
		}

		#endregion

		/// <summary>
		/// For external tables the typed text becomes TableName and the entity name. Otherwise the
		/// entity name comes from the hidden input. If the data model lookup throws, it shows an
		/// error and returns false, and the wizard cancels navigation on false. It finds the query
		/// by full name and its data source in the model by the query's data source local name.
		/// Only a LinqDataSourceDefinition match overwrites alias, id and table name. It returns
		/// true even when nothing is found, leaving the earlier values in place.
		/// </summary>
		internal bool UpdateDataSource()
		{
			if (TableTypeRadioButtonList.SelectedValue == "" + (int)TableType.External)
			{
				TableName = TableAliasTextBox.Text;
				EntityName = EntityQueryUtil.BuildExternalQuery(TableName);
			}
			else
			{
				EntityName = TableIdTextBox.Value;
			}

			if (EntityName != default(EntityName))
			{
				EntityDataModel model = null;

				try 
				{
					model = EntityDataModelService.GetDataModel(EntityName.Namespace);
				}
				catch
				{
					GetService<IUIService>().ShowError("The table is not exists");
					return false;
				}

				if (model != null)
				{
					var container = EntityModelWorkspace.GetContainer(model.EntityModelNamespace);
					if (container != null)
					{
						var query = container.Queries.FirstOrDefault(g => g.Name == EntityName.ToString());
						if (query != null)
						{
							var ds = model.DataSources.FirstOrDefault(g => g.Name == query.DataSource.Name.LocalName) as SelleZo.Sequence.Linq.LinqDataSourceDefinition;
							if (ds != null)
							{
								TableAlias = ds.Name;
								TableId = ds.Id;
								TableName = ds.TableName;
							}
						}
					}
				}
			}
			return true;
		}
	}
}
