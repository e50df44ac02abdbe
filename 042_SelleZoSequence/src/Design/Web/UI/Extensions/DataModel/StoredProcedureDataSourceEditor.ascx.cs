/*
 * Edits one stored-procedure data source inside an entity data model. The user picks the default
 * or an external connection, and the control loads that connection's user stored procedures into a
 * searchable list. It then shows the chosen procedure's parameters in a grid, and DoUpdate writes
 * a DbDataSourceDefinition plus matching query, data source, entity and parameter builders. The
 * query name, cached procedure list and IsNew flag live in view state, while the
 * connection-changed flag starts false on every request. InitConnectionString runs only on the
 * first request and sets that flag, so FillSPList reloads from the administration service, while
 * later search postbacks only filter the cached list.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;

	using SelleZo.Sequence;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Administration;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Design;
	using SelleZo.Sequence.Data.Modeling.Emit;
	using SelleZo.Sequence.Design;
	using SelleZo.Sequence.Design.Data;
	using SelleZo.Sequence.Design.Expressions;
	using SelleZo.Sequence.Design.Web;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Data;
	using SelleZo.Sequence.Design.Web.UI.Expressions;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Expressions;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Web;

	public class StoredProcedureDataSourceEditor : ComponentDesignerView<SelleZo.Sequence.Data.EntityDataModel>
	{
		#region Web Controls

		/// <summary>
		/// Fields for controls declared in the markup; each update panel lets its area be refreshed
		/// on its own during a partial postback.
		/// </summary>
		protected System.Web.UI.UpdatePanel ConnectionStringRadioUpdatePanel;
		protected System.Web.UI.WebControls.RadioButton DefaultDataBaseRadioButton;
		protected System.Web.UI.WebControls.RadioButton ExternalDatabaseRadioButton;
		protected System.Web.UI.WebControls.TextBox ConnectionStringNameTextBox;
		protected System.Web.UI.WebControls.Button ConnectionStringButton;

		protected System.Web.UI.UpdatePanel SearchBoxUpdatePanel;
		protected System.Web.UI.WebControls.TextBox StoredProceduresSearchBox;

		protected System.Web.UI.UpdatePanel ListBoxUpdatePanel;
		protected System.Web.UI.WebControls.ListBox StoredProceduresListBox;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;

		protected System.Web.UI.UpdatePanel StoredProcedureNameLabelUpdatePanel;
		protected System.Web.UI.WebControls.Label StoredProcedureNameLabel;

		protected System.Web.UI.UpdatePanel ParametersGridViewUpdatePanel;
		protected System.Web.UI.WebControls.DataGrid ParametersGridView;

		protected System.Web.UI.UpdatePanel AliasUpdatePanel;
		protected System.Web.UI.WebControls.TextBox AliasTextBox;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator2;

		protected System.Web.UI.UpdatePanel HiddenFieldsUpdatePanel;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ParametersHiddenField;
		protected System.Web.UI.HtmlControls.HtmlInputButton ExpressionButton;

		#endregion
		/// <summary>
		/// The getter reads only view state; the setter also copies the name into Session under
		/// "SelectedQueryName", so the value is available beyond this control's view state.
		/// </summary>
		public string QueryName
		{
			get { return this.ViewState.Get<string>("QueryName"); }
			set
			{
				Session["SelectedQueryName"] = value;
				this.ViewState.Set("QueryName", value);
			}
		}

		private Guid dataSourceId
		{
			get { return this.ViewState.Get<Guid>("dataSourceId"); }
			set { this.ViewState.Set("dataSourceId", value); }
		}

		/// <summary>
		/// Set true when a procedure is picked from the list; DoUpdate then creates new
		/// definitions, otherwise it renames and rewrites the ones found under QueryName.
		/// </summary>
		public bool IsNew
		{
			get { return this.ViewState.Get<bool>("IsNew"); }
			set { this.ViewState.Set("IsNew", value); }
		}


		/// <summary>
		/// Page must implement IDataModel, or the cast throws InvalidCastException.
		/// </summary>
		public EntityDataModel DataModel
		{
			get { return ((IDataModel)Page).DataModel; }
		}

		EntityModelBuilder EntityModel
		{
			get { return this.EntityModelFactory.Builder; }
		}

		internal DesigntimeEntityModelFactory EntityModelFactory
		{
			get { return ((IDataModel)Page).EntityModelFactory; }
		}

		protected virtual string EntityModelClientName
		{
			get { return "__EntityModelBuilder"; }
		}

		/// <summary>
		/// Full procedure list for the current connection, kept so search postbacks can filter it
		/// without calling the administration service again.
		/// </summary>
		private List<string> StoredProceduresList
		{
			get { return this.ViewState.Get<List<string>>("StoredProceduresList"); }
			set { this.ViewState.Set("StoredProceduresList", value); }
		}
		#region

		/// <summary>
		/// Not stored in view state, so it is false on each new request until InitConnectionString
		/// or a connection handler sets it; FillSPList uses it to choose between reloading from the
		/// server and filtering the cached list.
		/// </summary>
		private bool IsConnectionStringChanged { get; set; }

		/// <summary>
		/// While Initialized is false the list is refilled on every load; FillSPList sets it true
		/// once it runs through.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!this.Initialized)
			{
				// Only the first request copies the connection from the saved definition, so
				// choices made on later postbacks are not overwritten.
				if (!IsPostBack)
				{
					InitConnectionString();
				}

				FillSPList();
			}
		}
		#endregion

		#region Overrides of Control

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// On a search postback IsConnectionStringChanged is false, so this call takes
			// FillSPList's filtering branch.
			this.StoredProceduresSearchBox.TextChanged +=
				(sender, args) =>
				{
					this.Initialized = false;
					FillSPList();
				};
		}
		#endregion

		/// <summary>
		/// When the default radio button is checked, the hidden text box still holds
		/// DefaultConnectionName, so this returns that name.
		/// </summary>
		private string ConnectionName
		{
			get { return this.ConnectionStringNameTextBox.Text; }
		}

		#region Overrides of Control

		/// <summary>
		/// The connection-string wizard leaves out the default connection and writes the chosen
		/// name into the text box on the client without cancelling the postback.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(this.ConnectionStringNameTextBox);

			ConnectionStringsWizardOptions csOptions = new ConnectionStringsWizardOptions(this);
			csOptions.ExcludeDefaultConnection = true;
			csOptions.CancelPostBack = false;
			csOptions.ClientValueControl = this.ConnectionStringNameTextBox.ClientID;
			this.ConnectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(csOptions);

			base.OnPreRender(e);

			// rootActivity is null when the host's root component is not an Activity, and workflow
			// is then null too; both are passed to the wizard as they are.
			Activity rootActivity = this.Host.RootComponent as Activity;
			Workflow workflow = rootActivity == null ? null : rootActivity.Workflow;

			WorkflowExpressionWizardOptions wewOptions = new WorkflowExpressionWizardOptions(this, workflow, rootActivity);
			wewOptions.PageTitle = "Source Stored Procedure Setting";
			wewOptions.WizardTitle = "Source Stored Procedure Parameter Expression";
			// The expression chosen in this wizard goes to the client element "ExprSource", and
			// the client function expressionCallback is called.
			wewOptions.ClientValueControl = "ExprSource";
			wewOptions.ExpressionFormat = SqExpressionFormat.String;
			wewOptions.InputProvider = typeof(HtmlFormInputRuntimeExpressionInputProvider).AssemblyQualifiedName;
			wewOptions.ClientCallback = "expressionCallback";
			ExpressionButton.Attributes["onclick"] = Page.ClientScript.GetShowModalDialogReference(wewOptions);
			this.RegisterControlOnClient(ExpressionButton);

			this.RegisterControlOnClient(this.StoredProceduresSearchBox);
			this.RegisterControlOnClient(this.StoredProceduresListBox);
		}
		#endregion

		#region Events handlers

		/// <summary>
		/// Deletes everything stored under the current QueryName and marks the editor new, so a
		/// later DoUpdate builds fresh definitions for the new procedure. The alias defaults to the
		/// procedure name: picking GetOrders puts "GetOrders" in the alias box.
		/// </summary>
		protected void OnStoredProceduresListBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			IsNew = true;
			RemoveQuery(QueryName);

			FillParametersGrid(StoredProceduresListBox.SelectedValue);

			AliasTextBox.Text = StoredProceduresListBox.SelectedValue;
			AliasUpdatePanel.Update();
			StoredProcedureNameLabel.Text = "Parameters of the Stored Procedure '" + StoredProceduresListBox.SelectedValue + "'";
			StoredProcedureNameLabelUpdatePanel.Update();
		}

		#endregion

		#region Initialization Methods

		/// <summary>Called by ASP.NET to initialize a instance of <see cref="StoredProcedureDataSourceEditor" />.</summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			// The ItemDataBound handler is attached before base initialization, so it is in place
			// before any binding of the parameter grid.
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>Initializes component events and validation event handlers</summary>
		private void InitializeComponent()
		{
			this.ParametersGridView.ItemDataBound += new DataGridItemEventHandler(this.ParametersGridView_ItemDataBound);
		}

		#endregion

		private void FillSPList()
		{
			// With no connection name there is nothing to query. This happens right after
			// switching to an external database, which blanks the name box, so the list stays
			// empty until a name is chosen.
			if (string.IsNullOrEmpty(this.ConnectionName))
				return;

			try
			{
				IAdministrationServiceEx administrationService = WorkflowRuntime.Engine.GetService<IAdministrationServiceEx>();

				if (IsConnectionStringChanged)
				{
					// A new connection invalidates the procedure list, grid, alias and label, so
					// all of them are cleared before reloading.
					ClearControlsData();

					// The "as" cast yields null if the service returns a collection type other
					// than List<string>.
					var list = administrationService.GetUserStoredProcedures(this.ConnectionName) as List<string>;
					StoredProceduresList = list;

					StoredProceduresListBox.DataSource = list;
					StoredProceduresListBox.DataBind();

					// On the first request an existing definition is loaded back into the
					// controls.
					if (!IsPostBack)
					{
						GetExistingQueryName();
					}

					this.Initialized = true;
					IsConnectionStringChanged = false;
				}
				else
				{
					// Case-insensitive substring match: "order" keeps both "GetOrders" and
					// "OrderTotals". Only the selection-related controls are cleared, because the
					// list is rebound right after.
					if (!string.IsNullOrWhiteSpace(StoredProceduresSearchBox.Text))
					{
						StoredProceduresListBox.DataSource = StoredProceduresList.Where(
							name => name.IndexOf(StoredProceduresSearchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0);
						ClearControlsData(true);
					}
					else
						StoredProceduresListBox.DataSource = StoredProceduresList;
					StoredProceduresListBox.DataBind();

					AliasUpdatePanel.Update();
					ListBoxUpdatePanel.Update();
					this.Initialized = true;
				}
			}
			catch (Exception e)
			{
				DiagnosticUtility.EventLog.LogError("SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.StoredProcedureDataSourceEditor", "FillSPList", e);
				this.StoredProceduresList = new List<string>();
				GetService<IUIService>().ShowError(e);
			}
		}

		/// <summary>
		/// With clearSelectedOnly true the list entries are kept and only the grid, alias and label
		/// are reset; all four panels are refreshed in either case.
		/// </summary>
		private void ClearControlsData(bool clearSelectedOnly = false)
		{
			if (!clearSelectedOnly)
			{
				StoredProceduresListBox.DataSource = new List<string>();
				StoredProceduresListBox.DataBind();
			}
			this.ParametersGridView.DataSource = null;
			this.ParametersGridView.DataBind();
			AliasTextBox.Text = string.Empty;
			StoredProcedureNameLabel.Text = "Select a stored procedure from the list above";

			SearchBoxUpdatePanel.Update();
			ListBoxUpdatePanel.Update();
			AliasUpdatePanel.Update();
			StoredProcedureNameLabelUpdatePanel.Update();
		}

		private void InitConnectionString()
		{
			DbDataSourceDefinition dataSourceDefinition = GetDataSourceDefinition();
			// With no saved definition the user may choose a connection, starting from the
			// default. An existing definition's connection is shown and the choice is locked.
			if (dataSourceDefinition == null)
			{
				ConnectionStringNameTextBox.Text = DbConnectionDefinition.DefaultConnectionName;
				ExternalDatabaseRadioButton.Enabled = ConnectionStringButton.Enabled = DefaultDataBaseRadioButton.Enabled = true;
			}
			else
			{
				ConnectionStringNameTextBox.Text = dataSourceDefinition.ConnectionName;
				ExternalDatabaseRadioButton.Enabled = ConnectionStringButton.Enabled = DefaultDataBaseRadioButton.Enabled = false;
			}

			// The radio buttons and the visibility of the name box and wizard button follow the
			// name: only the default name selects the default button.
			if (ConnectionName == DbConnectionDefinition.DefaultConnectionName)
			{
				DefaultDataBaseRadioButton.Checked = true;
				ExternalDatabaseRadioButton.Checked = false;
				ConnectionStringButton.Visible = ConnectionStringNameTextBox.Visible = false;
			}
			else
			{
				ExternalDatabaseRadioButton.Checked = true;
				DefaultDataBaseRadioButton.Checked = false;
				ConnectionStringButton.Visible = ConnectionStringNameTextBox.Visible = true;
			}
			// Makes the following FillSPList reload the procedure list for this connection.
			IsConnectionStringChanged = true;
		}

		/// <summary>
		/// Runs only when editing a saved query whose definition has a CommandText. The list and
		/// search box are locked so the procedure cannot be swapped, and the grid, label and alias
		/// are restored from the saved data.
		/// </summary>
		private void GetExistingQueryName()
		{
			if (!string.IsNullOrEmpty(QueryName))
			{
				string spname = GetDataSourceDefinition().CommandText;
				if (spname != null && spname.Length > 0)
				{
					StoredProceduresListBox.Enabled = StoredProceduresSearchBox.Enabled = false;
					FillParametersGrid(spname);
					StoredProcedureNameLabel.Text = "Parameters of the Stored Procedure '" + spname + "'";
					StoredProcedureNameLabelUpdatePanel.Update();
					AliasTextBox.Text = QueryName;

					StoredProceduresListBox.TrySetSelectedValue(spname);
				}
			}
		}

		private void FillParametersGrid(string spName)
		{
			// BuildCommand returns null when it fails, so the grid is then bound to null and shows
			// no rows.
			DbCommand command = this.BuildCommand(spName);
			this.ParametersGridView.DataSource = command?.Parameters;
			this.ParametersGridView.DataBind();
		}

		private void ParametersGridView_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			// Header, footer and other non-data rows are skipped.
			if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
			{
				DbDataSourceDefinition dataSource = GetDataSourceDefinition();
				DbParameter prm = (DbParameter)e.Item.DataItem;

				Label nameLabel = (Label)e.Item.FindControl("NameLabel");
				Label typeLabel = (Label)e.Item.FindControl("TypeLabel");
				Label sizeLabel = (Label)e.Item.FindControl("SizeLabel");
				DropDownList maskDropDownList = (DropDownList)e.Item.FindControl("MaskDropDownList");
				HiddenField isNullableHiddenField = (HiddenField)e.Item.FindControl("IsNullableHiddenField");
				TextBox valueTextBox = (TextBox)e.Item.FindControl("ValueTextBox");
				HtmlInputButton dotsButton = (HtmlInputButton)e.Item.FindControl("DotsButton");

				// Names are shown lowercased ("@PageIndex" shows as "@pageindex"). DoUpdate reads
				// them back from this label, so saved parameter names are lowercase too.
				nameLabel.Text = prm.ParameterName.ToLower();
				nameLabel.ToolTip = prm.ParameterName.ToLower();

				typeLabel.Text = prm.DbType.ToString();
				typeLabel.ToolTip = prm.DbType.ToString();

				// A size of -1 is written back onto the parameter as int.MaxValue, so the label
				// shows 2147483647 and DoUpdate saves that number.
				if (prm.Size == -1)
					prm.Size = int.MaxValue;

				sizeLabel.Text = prm.Size.ToString();
				sizeLabel.ToolTip = prm.Size.ToString();
				valueTextBox.Text = (string)prm.Value;
				isNullableHiddenField.Value = prm.IsNullable.ToString();

				maskDropDownList.Items.Clear();
				foreach (string name in Enum.GetNames(typeof(EntityParameterMask)))
					maskDropDownList.Items.Add(name);

				// A mask saved on the query's parameter takes priority. If the query exists but
				// lacks the parameter, a guess is used only when a data source definition exists;
				// otherwise the list keeps its first item. With no query at all, the mask is
				// always guessed.
				var query = EntityModelFactory.Builder.Container.GetQuery(QueryName);
				if (query != null)
				{
					// Saved parameters are keyed by name without "@" and lowercased: "@PageIndex"
					// becomes "pageindex".
					EntityParameterBuilder parameter = query.GetParameter(prm.ParameterName.Replace("@", "").ToLower());
					if (parameter != null)
					{
						maskDropDownList.TrySetSelectedValue(parameter.Mask.ToString());
					}
					else if (dataSource != null)
					{
						maskDropDownList.SelectedValue = this.GuessMask(prm).ToString();
					}
				}
				else
				{
					maskDropDownList.SelectedValue = this.GuessMask(prm).ToString();
				}

				// A value saved in the definition replaces the parameter's own value, matched by
				// the same stripped, lowercased name that DoUpdate saves.
				if (dataSource != null)
				{
					DbDataSourceParameter param = dataSource.Parameters.FirstOrDefault(p => p.ParameterName == prm.ParameterName.Replace("@", "").ToLower());
					if (param != null)
						valueTextBox.Text = param.Value?.ToString();
				}
				Activity rootActivity = this.Host.RootComponent as Activity;
				Workflow workflow = rootActivity == null ? null : rootActivity.Workflow;

				// Each row gets its own wizard, which writes the chosen expression into that row's
				// value box.
				WorkflowExpressionWizardOptions wewOptions = new WorkflowExpressionWizardOptions(this, workflow, rootActivity);
				wewOptions.PageTitle = "Source Stored Procedure Setting";
				wewOptions.WizardTitle = "Source Stored Procedure Parameter Expression";
				wewOptions.ClientValueControl = valueTextBox.ClientID;
				wewOptions.ExpressionFormat = SqExpressionFormat.String;
				wewOptions.InputProvider = typeof(HtmlFormInputRuntimeExpressionInputProvider).AssemblyQualifiedName;

				dotsButton.Attributes["onclick"] = Page.ClientScript.GetShowModalDialogReference(wewOptions);
			}
		}


		/// <summary>
		/// Carriage returns and line feeds are escaped so the message stays inside one JavaScript
		/// string literal. The fixed type and key mean a second registration in the same request is
		/// ignored by ClientScriptManager.
		/// </summary>
		private void ErrorMessageScript(string Message)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			sb.AppendFormat("NotValidSPMessage = \"{0}\";\n", Message.Replace("\r", "\\r").Replace("\n", "\\n"));
			sb.Append("//-->\n</script>\n");
			this.Page.ClientScript.RegisterStartupScript(typeof(Page), "NotValidSPMessage", sb.ToString());
		}

		/// <summary>
		/// Does nothing; the model is changed by DoUpdate.
		/// </summary>
		public override void SaveTo(EntityDataModel component) { }
		/// <summary>
		/// Always returns true, and does nothing when DataModel is null. The parameter list is
		/// rebuilt from the grid rows, so the grid must hold the chosen procedure's parameters when
		/// this is called.
		/// </summary>
		public bool DoUpdate()
		{
			if (this.DataModel != null)
			{
				if (IsNew)
				{
					IsNew = false;

					EntityModelBuilder entityModel = this.EntityModelFactory.Builder;

					DbDataSourceDefinition dataSource = new DbDataSourceDefinition();
					// The trimmed alias names the definition, the query, its data source and
					// element type, the data-source builder and the entity, so all of them share
					// one name that RemoveQuery and the rename branch can find.
					dataSource.Name = AliasTextBox.Text.Trim();
					dataSource.CommandText = StoredProceduresListBox.SelectedValue;
					dataSource.CommandType = System.Data.CommandType.StoredProcedure;
					dataSource.ConnectionName = ConnectionName;

					EntityQueryBuilder query = entityModel.Container.DefineQuery(AliasTextBox.Text.Trim());
					query.DataSource = AliasTextBox.Text.Trim();
					query.ElementType = AliasTextBox.Text.Trim();
					query.IsParameterizable = true;
					query.TypeKind = EntityQueryTypeKind.Collection;

					foreach (DataGridItem itm in ParametersGridView.Items)
					{
						if (itm.ItemType == ListItemType.AlternatingItem || itm.ItemType == ListItemType.Item)
						{
							Label nameLabel = (Label)itm.FindControl("NameLabel");
							Label typeLabel = (Label)itm.FindControl("TypeLabel");
							Label sizeLabel = (Label)itm.FindControl("SizeLabel");
							DropDownList maskDropDownList = (DropDownList)itm.FindControl("MaskDropDownList");
							HiddenField isNullableHiddenField = (HiddenField)itm.FindControl("IsNullableHiddenField");
							TextBox valueTextBox = (TextBox)itm.FindControl("ValueTextBox");

							// The label is already lowercased, so "@pageindex" is stored as
							// "pageindex", the same key ItemDataBound uses to look parameters up.
							EntityParameterBuilder pb = query.DefineParameter(nameLabel.Text.Replace("@", ""));
							pb.Nullable = bool.Parse(isNullableHiddenField.Value);
							// The type shown in the label is the DbType name, so parsing it back
							// gives the original DbType.
							System.Data.DbType dbType = (DbType)Enum.Parse(typeof(DbType), typeLabel.Text);
							pb.TypeKind = EntityTypeKindConverter.GetTypeKind(dbType);
							pb.Mask = (EntityParameterMask)Enum.Parse(typeof(EntityParameterMask), maskDropDownList.SelectedValue);

							DbDataSourceParameter param = new DbDataSourceParameter();
							param.DbType = dbType;
							param.ParameterName = nameLabel.Text.Replace("@", "");
							// An empty value box stores null; any other text is wrapped as an
							// expression object.
							param.Value = String.IsNullOrEmpty(valueTextBox.Text) ? null : SqExpression.Object(valueTextBox.Text);

							// InOut is tested before Out; a mask with neither set of bits gives
							// Input.
							if (((int)pb.Mask & (int)EntityParameterMask.InOut) == (int)EntityParameterMask.InOut)
								param.Direction = ParameterDirection.InputOutput;
							else if (((int)pb.Mask & (int)EntityParameterMask.Out) == (int)EntityParameterMask.Out)
								param.Direction = ParameterDirection.Output;
							else
								param.Direction = ParameterDirection.Input;

							// The size label always has text after binding, so Size is set;
							// int.MaxValue from a former -1 parses back unchanged.
							if (!String.IsNullOrEmpty(sizeLabel.Text))
								param.Size = Int32.Parse(sizeLabel.Text);
							dataSource.Parameters.Add(param);
						}
					}

					DataModel.DataSources.Add(dataSource);

					entityModel.Container.DefineDataSource(AliasTextBox.Text.Trim()).TypeKind = EntityDataSourceTypeKind.StoredProcedure;
					entityModel.Container.DefineEntity(AliasTextBox.Text.Trim()).DataSource = AliasTextBox.Text.Trim();

					this.QueryName = AliasTextBox.Text.Trim();
					IsNew = false;
				}
				else
				{
					// Existing definition: it is renamed and its connection updated, while
					// CommandText keeps the procedure it was created with.
					DbDataSourceDefinition dataSource = DataModel.DataSources.OfType<DbDataSourceDefinition>().FirstOrDefault(d => d.Name == QueryName);
					dataSource.Name = AliasTextBox.Text.Trim();
					dataSource.ConnectionName = ConnectionName;

					EntityModelBuilder entityModel = this.EntityModelFactory.Builder;
					entityModel.Container.GetDataSource(QueryName).Name = AliasTextBox.Text.Trim();
					EntityTypeBuilder entity = entityModel.Container.GetEntity(QueryName);
					entity.Name = AliasTextBox.Text.Trim();
					entity.DataSource = AliasTextBox.Text.Trim();

					EntityQueryBuilder query = entityModel.Container.GetQuery(QueryName);
					query.Name = AliasTextBox.Text.Trim();
					query.ElementType = AliasTextBox.Text.Trim();
					query.DataSource = AliasTextBox.Text.Trim();

					// Both parameter lists are emptied and rebuilt from the grid, so parameters
					// gone from the procedure do not remain.
					dataSource.Parameters.Clear();
					query.ClearParameters();

					foreach (DataGridItem itm in ParametersGridView.Items)
					{
						if (itm.ItemType == ListItemType.AlternatingItem || itm.ItemType == ListItemType.Item)
						{
							Label nameLabel = (Label)itm.FindControl("NameLabel");
							Label typeLabel = (Label)itm.FindControl("TypeLabel");
							Label sizeLabel = (Label)itm.FindControl("SizeLabel");
							DropDownList maskDropDownList = (DropDownList)itm.FindControl("MaskDropDownList");
							HiddenField isNullableHiddenField = (HiddenField)itm.FindControl("IsNullableHiddenField");
							TextBox valueTextBox = (TextBox)itm.FindControl("ValueTextBox");

							EntityParameterBuilder pb = query.DefineParameter(nameLabel.Text.Replace("@", ""));
							pb.Nullable = Boolean.Parse(isNullableHiddenField.Value);
							System.Data.DbType dbType = (DbType)Enum.Parse(typeof(DbType), typeLabel.Text);
							pb.TypeKind = EntityTypeKindConverter.GetTypeKind(dbType);
							pb.Mask = (EntityParameterMask)Enum.Parse(typeof(EntityParameterMask), maskDropDownList.SelectedValue);

							DbDataSourceParameter param = new DbDataSourceParameter();
							param.DbType = dbType;
							param.ParameterName = nameLabel.Text.Replace("@", "");
							param.Value = String.IsNullOrEmpty(valueTextBox.Text) ? null : SqExpression.Object(valueTextBox.Text);

							if (((int)pb.Mask & (int)EntityParameterMask.InOut) == (int)EntityParameterMask.InOut)
								param.Direction = ParameterDirection.InputOutput;
							else if (((int)pb.Mask & (int)EntityParameterMask.Out) == (int)EntityParameterMask.Out)
								param.Direction = ParameterDirection.Output;
							else
								param.Direction = ParameterDirection.Input;

							if (!String.IsNullOrEmpty(sizeLabel.Text))
								param.Size = Int32.Parse(sizeLabel.Text);

							dataSource.Parameters.Add(param);
						}
					}

					// QueryName changes last because every lookup above still uses the old name.
					this.QueryName = AliasTextBox.Text.Trim();
				}
			}
			return true;
		}

		/// <summary>
		/// Refills the grid from the saved definition's procedure, so QueryName must name an
		/// existing DbDataSourceDefinition.
		/// </summary>
		public void RestoreState()
		{
			string spname = GetDataSourceDefinition().CommandText;
			FillParametersGrid(spname);
		}

		/// <summary>
		/// Removes the definition with this name, if any, plus the query, query reference, data
		/// source and entity builders of the same name that DoUpdate creates.
		/// </summary>
		private void RemoveQuery(string queryName)
		{
			DataSourceDefinition dataSource = DataModel.DataSources.FirstOrDefault(ds => ds.Name == queryName);
			if (dataSource != null) DataModel.DataSources.Remove(dataSource);

			EntityModelBuilder entityModel = this.EntityModelFactory.Builder;
			entityModel.Container.RemoveQuery(queryName);
			entityModel.Container.RemoveQueryReference(queryName);
			entityModel.Container.RemoveDataSource(queryName);
			entityModel.Container.RemoveEntity(queryName);
		}

		/// <summary>
		/// Failures are logged and null is returned, so callers must accept a null command.
		/// </summary>
		internal DbCommand BuildCommand(string spName)
		{
			DbCommand command = null;
			try
			{
				IAdministrationServiceEx adminService = WorkflowRuntime.Engine.GetService<IAdministrationServiceEx>();
				command = adminService.BuildCommand(ConnectionName, spName, CommandType.StoredProcedure);
			}
			catch (Exception e)
			{
				DiagnosticUtility.EventLog.LogError(e.Message, e);
			}
			return command;
		}

		/// <summary>
		/// Keeping the current name is valid; otherwise the trimmed name fails if any query or
		/// query reference already uses it.
		/// </summary>
		protected void CheckQueryName(object source, ServerValidateEventArgs args)
		{
			args.IsValid = true;
			string newQueryName = args.Value.Trim();

			if (QueryName == newQueryName)
				return;

			EntityModelBuilder entityModel = this.EntityModelFactory.Builder;

			if (entityModel.Container.GetQuery(newQueryName) != null)
				args.IsValid = false;

			if (entityModel.Container.GetQueryReference(newQueryName) != null)
				args.IsValid = false;
		}

		protected void CheckCharacters(object source, ServerValidateEventArgs args)
		{
			args.IsValid = DesigntimeEntityModelHelper.IsValidEntityQueryName(args.Value);
		}

		private EntityParameterMask GuessMask(DbParameter param)
		{
			string name = param.ParameterName.Replace("@", "");
			if (name.StartsWith("totalRowsCount", true, CultureInfo.CurrentCulture))
				return EntityParameterMask.TotalItemCount | EntityParameterMask.Out;
			if (name.StartsWith("pageIndex", true, CultureInfo.CurrentCulture))
				return EntityParameterMask.PageIndex | EntityParameterMask.In;
			if (name.StartsWith("pageSize", true, CultureInfo.CurrentCulture))
				return EntityParameterMask.PageSize | EntityParameterMask.In;
			if (name.StartsWith("fieldValue", true, CultureInfo.CurrentCulture))
				return EntityParameterMask.In;
			if (name.StartsWith("searchValue", true, CultureInfo.CurrentCulture))
				return EntityParameterMask.SearchValue | EntityParameterMask.In;
			return EntityParameterMask.In;
		}

		private DbDataSourceDefinition GetDataSourceDefinition()
		{
			// Null when the source under QueryName is not a DbDataSourceDefinition.
			return DataModel.GetDataSource(QueryName) as DbDataSourceDefinition;
		}

		/// <summary>
		/// Switching to the default fills in the default name. Switching to external blanks the
		/// name, so after the list is cleared FillSPList returns at once and the list stays empty
		/// until a connection is chosen.
		/// </summary>
		protected void ConnectionStringTypeCheckedChanged(object sender, EventArgs e)
		{
			if (DefaultDataBaseRadioButton.Checked)
			{
				ConnectionStringNameTextBox.Visible = ConnectionStringButton.Visible = false;
				ConnectionStringNameTextBox.Text = DbConnectionDefinition.DefaultConnectionName;
			}
			else
			{
				ConnectionStringNameTextBox.Visible = ConnectionStringButton.Visible = true;
				ConnectionStringNameTextBox.Text = string.Empty;
			}
			IsConnectionStringChanged = true;
			ClearControlsData(false);
			FillSPList();
		}

		/// <summary>
		/// A newly chosen name always forces a full reload of the procedure list.
		/// </summary>
		protected void OnStoredProceduresConnectionStringNameChanged(object sender, EventArgs e)
		{
			IsConnectionStringChanged = true;
			FillSPList();
		}
	}
}
