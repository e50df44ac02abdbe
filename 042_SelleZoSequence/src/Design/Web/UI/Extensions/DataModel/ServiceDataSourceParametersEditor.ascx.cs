/*
 * Lets a user edit the parameter list of one named query in the designer's entity model. On the
 * first request the query's parameters are copied into a serializable list kept in view state.
 * Each later edit, add, delete or reorder changes that list and rebinds the grid from it. The
 * query itself changes only when Save runs, which rebuilds its parameters from the list in list
 * order. Grid rows map to list entries through DataItemIndex.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.UI.WebControls;

	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Design;
	using SelleZo.Sequence.Data.Modeling.Emit;
	using SelleZo.Sequence.Design.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Schema;
	using SelleZo.Sequence.Web.UI.Extensions;
	using SelleZo.Sequence.Data.Modeling.VisualStudio;
	using SelleZo.Sequence.Web.WebControls;
	using System.Web.UI;
	using System.CodeDom.Compiler;

	using Control = System.Web.UI.Control;

	public class ServiceDataSourceParametersEditor : ComponentDesignerView<EntityDataModel>
	{
		/// <summary>
		/// Prefix for generated names. Existing names are lower-cased before being matched against
		/// it, so it must stay lower-case for auto-numbering to find them.
		/// </summary>
		private static string parameterNamePrefix = "parameter";
		/// <summary>
		/// Set only by the add handler and not kept in view state, so PreRender focuses the newly
		/// appended last row in that request only.
		/// </summary>
		private bool scrollToBottom;

		protected UpdatePanel ServiceParametersUpdatePanel;
		protected GridView ParametersGridView;
		protected LinkButton AddNewParameterLinkButton;
		protected ImageButton MoveUpButton;
		protected ImageButton MoveDownButton;

		/// <summary>
		/// Plain-string snapshot of a parameter, serializable so the whole list can live in view
		/// state across postbacks. Enum values are stored as their names and parsed back in Save.
		/// </summary>
		[Serializable]
		class EntityParameterState
		{
			public string Name { get; set; }

			public string TypeKind { get; set; }

			public string Mask { get; set; }

			public bool Nullable { get; set; }
		}

		/// <summary>
		/// Name of the query being edited, kept in view state; an empty string makes EntityQuery
		/// return null.
		/// </summary>
		public string QueryName
		{
			get
			{
				return this.ViewState.Get<string>("QueryName");
			}
			set
			{
				this.ViewState.Set("QueryName", value);
			}
		}

		public bool IsNew
		{
			get
			{
				return this.ViewState.Get<bool>("IsNew");
			}
			set
			{
				this.ViewState.Set("IsNew", value);
			}
		}

		private DesigntimeEntityModelFactory EntityModelFactory
		{
			get
			{
				return Modal.EntityModelFactory;
			}
		}

		EntityQueryBuilder entityQuery;
		/// <summary>
		/// Looked up once and cached in the field for the rest of the request. Returns null when
		/// QueryName is empty.
		/// </summary>
		private EntityQueryBuilder EntityQuery
		{
			get
			{
				if (this.entityQuery == null)
				{
					if (QueryName == String.Empty)
						return null;

					this.entityQuery = EntityModelFactory.Builder.Container.GetQuery(QueryName);
				}
				return this.entityQuery;
			}
		}

		List<EntityParameterBuilder> parameters;
		private List<EntityParameterBuilder> Parameters
		{
			get
			{
				if (this.parameters == null)
				{
					this.parameters = new List<EntityParameterBuilder>();
				}

				return this.parameters;
			}
		}

		List<EntityParameterState> parametersState;
		/// <summary>
		/// Read from view state on every access, and created and stored there on first use. All
		/// handlers therefore change the same list instance that is persisted, so their changes
		/// survive the postback.
		/// </summary>
		private List<EntityParameterState> ParametersState
		{
			get
			{
				this.parametersState = this.ViewState.Get<List<EntityParameterState>>("ParametersState");
				if (this.parametersState == null)
				{
					this.parametersState = new List<EntityParameterState>();
					this.ViewState.Set("ParametersState", this.parametersState);
				}

				return parametersState;
			}
		}

		/// <summary>
		/// Casts the page without a check, so this control only works on pages that implement
		/// IDataModel.
		/// </summary>
		private IDataModel Modal
		{
			get
			{
				return (IDataModel)this.Page;
			}
		}

		/// <summary>
		/// Left empty; the wizard page writes changes through the internal Save method instead.
		/// </summary>
		public override void SaveTo(EntityDataModel component)
		{
		}

		/// <summary>
		/// Replaces the query's parameters wholesale: clears them, then defines one per state
		/// entry, so grid order becomes parameter order. Enum.Parse throws if a stored Mask or
		/// TypeKind string is not a member name.
		/// </summary>
		internal void Save()
		{
			this.EntityQuery.ClearParameters();

			foreach (var parameterState in this.ParametersState)
			{
				EntityParameterBuilder parameterBuilder = this.EntityQuery.DefineParameter(parameterState.Name);
				parameterBuilder.Mask = (EntityParameterMask)Enum.Parse(typeof(EntityParameterMask), parameterState.Mask);
				parameterBuilder.TypeKind = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), parameterState.TypeKind);
				parameterBuilder.Nullable = parameterState.Nullable;
			}
		}

		#region Event Handlers

		/// <summary>
		/// Only the first request copies the query's parameters into view state and binds the grid.
		/// On postbacks, the list and the grid are restored from view state instead.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack)
			{
				if (this.EntityQuery != null)
				{
					foreach (var parameterBuilder in this.EntityQuery.Parameters)
					{
						var state = new EntityParameterState
								{
									Name = parameterBuilder.Name,
									Mask = parameterBuilder.Mask.ToString(),
									TypeKind = parameterBuilder.TypeKind.ToString(),
									Nullable = parameterBuilder.Nullable
								};

						this.ParametersState.Add(state);
					}
					Bind();
				}
			}
		}

		/// <summary>
		/// Picks the number after the highest numeric suffix among names that start with the
		/// prefix, ignoring case. Example: parameter1, Parameter4 and parameterX give suffixes 1, 4
		/// and 0, so the new entry is parameter5. With no matching names it is parameter1.
		/// </summary>
		protected void OnAddNewParameterLinkButton(object sender, EventArgs e)
		{
			int parameterIndex = 0;
			//Get all params start with "paramater..."
			if (this.ParametersState != null && this.ParametersState.Count > 0)
			{
				var pmets = this.ParametersState.Where(f => f.Name.ToLower()
														.StartsWith(ServiceDataSourceParametersEditor.parameterNamePrefix));

				if (pmets.Any())
				{
					parameterIndex = pmets.Max(f =>
												{
													int t;
													// A suffix that is not an integer counts as 0, so it
													// cannot break the Max.
													if (!Int32.TryParse(f.Name.ToLower().Substring(ServiceDataSourceParametersEditor.parameterNamePrefix.Length), out t))
														t = 0;
													return t;
												});
				}
			}

			var parameterName = String.Format("{0}{1}", ServiceDataSourceParametersEditor.parameterNamePrefix, ++parameterIndex);
			// New entries default to an In, non-nullable Text parameter.
			var newParameter = new EntityParameterState
								{
									Name = parameterName,
									Nullable = false,
									Mask = EntityParameterMask.In.ToString(),
									TypeKind = EntityTypeKind.Text.ToString(),
								};

			this.ParametersState.Add(newParameter);

			this.scrollToBottom = true;

			Bind();
		}

		/// <summary>
		/// Copies one state entry into its row's controls. A stored value missing from a drop-down
		/// falls back to that list's first item.
		/// </summary>
		protected void OnParametersGridViewRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				var p = e.Row.DataItem as EntityParameterState;
				if (p != null)
				{
					var name = e.Row.FindControl<TextBox>("NameTextBox");
					var typeDropDownList = e.Row.FindControl<DropDownList>("TypeDropDownList");
					var maskDropDownList = e.Row.FindControl<DropDownList>("MaskDropDownList");
					var nullable = e.Row.FindControl<CheckBox>("NullableCheckBox");
					var deleteButton = e.Row.FindControl<ImageButton>("DeleteParameterButton");

					name.Text = p.Name;

					if (!typeDropDownList.TrySetSelectedValue(p.TypeKind))
						typeDropDownList.SelectedIndex = 0;

					if (!maskDropDownList.TrySetSelectedValue(p.Mask))
						maskDropDownList.SelectedIndex = 0;

					nullable.Checked = p.Nullable;

					deleteButton.CommandArgument = p.Name;
				}
			}
		}

		/// <summary>
		/// Fails on empty input. Otherwise strips one leading @ before checking that the name is a
		/// language-independent identifier. Also fails when two or more entries equal the submitted
		/// value ignoring case; a limit of 2 allows the single match a stored name has with itself.
		/// </summary>
		protected void OnParameterNameUniqueValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			var name = args.Value;
			if (String.IsNullOrEmpty(name))
			{
				args.IsValid = false;
				return;
			}
			if (name.Substring(0, 1) == "@")
				name = name.Substring(1);
			
			args.IsValid = CodeGenerator.IsValidLanguageIndependentIdentifier(name)
				&& this.ParametersState.Count(p => String.Equals(p.Name, args.Value, StringComparison.OrdinalIgnoreCase)) < 2;
		}

		/// <summary>
		/// Removes by the row's DataItemIndex. This matches the list position because the grid is
		/// always bound to the whole list.
		/// </summary>
		protected void OnDeleteParameterButtonCommand(object sender, CommandEventArgs e)
		{
			var row = ((ImageButton)sender).NamingContainer as GridViewRow;
			if (row != null)
			{
				this.ParametersState.RemoveAt(row.DataItemIndex);
			}

			Bind();
		}

		/// <summary>
		/// Change handlers write straight into the entry at the row's DataItemIndex without
		/// rebinding, so the row keeps showing the control's own posted value.
		/// </summary>
		protected void OnTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			var dll = (DropDownList)sender;
			var row = dll.NamingContainer as GridViewRow;
			if (row != null)
			{
				this.ParametersState[row.DataItemIndex].TypeKind = dll.SelectedValue;
			}
		}

		protected void OnNullableCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			var checkBox = (CheckBox)sender;
			var row = checkBox.NamingContainer as GridViewRow;
			if (row != null)
			{
				this.ParametersState[row.DataItemIndex].Nullable = checkBox.Checked;
			}
		}

		protected void OnMaskDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			var dll = (DropDownList)sender;
			var row = dll.NamingContainer as GridViewRow;
			if (row != null)
			{
				this.ParametersState[row.DataItemIndex].Mask = dll.SelectedValue;
			}
		}

		protected void OnNameTextBoxTextChanged(object sender, EventArgs e)
		{
			var textBox = (TextBox)sender;
			var row = textBox.NamingContainer as GridViewRow;
			if (row != null)
			{
				this.ParametersState[row.DataItemIndex].Name = textBox.Text;
			}
		}

		/// <summary>
		/// Runs after the handlers for the request. Ensures one row is selected, enables the type,
		/// mask and nullable controls only on that row, and makes clicks on other rows' name boxes
		/// post back a Select. It then sets the move buttons from the selected position.
		/// </summary>
		protected void OnParametersGridViewPreRender(object sender, EventArgs e)
		{
			bool enableMoveUp = false;
			bool enableMoveDown = false;

			var cnt = this.ParametersGridView.Rows.Count;
			if (cnt > 0)
			{
				if (this.scrollToBottom)
				{
					var name = this.ParametersGridView.Rows[this.ParametersGridView.Rows.Count - 1].FindControl<TextBox>("NameTextBox");
					if (name != null)
					{
						name.Focus();
					}
				}

				// With no selection the index is -1; forcing 0 gives the move buttons and the
				// reorder handler a real row to work on.
				if (this.ParametersGridView.SelectedIndex == -1)
					this.ParametersGridView.SelectedIndex = 0;

				int selectedRow = this.ParametersGridView.SelectedIndex;

				for (int i = 0; i < cnt; i++)
				{
					GridViewRow gr = this.ParametersGridView.Rows[i];
					var typeDropDownList = gr.FindControl<DropDownList>("TypeDropDownList");
					var maskDropDownList = gr.FindControl<DropDownList>("MaskDropDownList");
					var name = gr.FindControl<TextBox>("NameTextBox");
					var nullable = gr.FindControl<CheckBox>("NullableCheckBox");

					if (i == selectedRow)
					{
						var selectImage = gr.FindControl<ImageButton>("SelectImageButton");
						selectImage.ImageUrl = selectImage.ImageUrl.Replace("arrowEmpty.png", "arrowBlack.png");

						ScriptManager.GetCurrent(Page).SetFocus(name.ClientID);
						maskDropDownList.Enabled = true;
						typeDropDownList.Enabled = true;
						nullable.Enabled = true;

						gr.CssClass = "lwSelectedRow";
						name.Attributes.Remove("onclick");
					}
					else
					{
						gr.CssClass = gr.CssClass.Replace("lwSelectedRow", string.Empty);
						// Select$n is the GridView's own select command, so clicking this name box
						// changes SelectedIndex on the postback.
						name.Attributes["onclick"] = Page.ClientScript.GetPostBackClientHyperlink(ParametersGridView, "Select$" + gr.DataItemIndex, true);
						typeDropDownList.Enabled = false;
						maskDropDownList.Enabled = false;
						nullable.Enabled = false;
					}
				}

				// With three rows, row 0 enables only Move Down, row 1 enables both and row 2
				// enables only Move Up. A single row enables neither.
				enableMoveDown = ((selectedRow == 0 && cnt > 1) || (selectedRow < cnt - 1));
				enableMoveUp = (selectedRow > 0);
			}

			// The assignment both sets Enabled and serves as the test; only the enabled state
			// swaps the image.
			if (MoveUpButton.Enabled = enableMoveUp)
				MoveUpButton.ImageUrl = MoveUpButton.ImageUrl.Replace("moveUpDisabled.gif", "moveUp.gif");

			if (MoveDownButton.Enabled = enableMoveDown)
				MoveDownButton.ImageUrl = MoveDownButton.ImageUrl.Replace("moveDownDisabled.gif", "moveDown.gif");
		}

		/// <summary>
		/// CommandArgument is an integer offset added to the selected index; for example, selected
		/// 2 with offset -1 moves that entry to index 1. The entry is removed and reinserted, and
		/// the selection follows it.
		/// </summary>
		protected void OnReOrderButtonCommand(object sender, CommandEventArgs e)
		{
			var selectedRow = this.ParametersGridView.SelectedIndex;
			var newIndex = Int32.Parse((String)e.CommandArgument) + selectedRow;
			var row = this.ParametersState[selectedRow];
			this.ParametersState.Remove(row);
			this.ParametersState.Insert(newIndex, row);
			this.ParametersGridView.SelectedIndex = newIndex;
			Bind();
		}
		#endregion

		/// <summary>
		/// Binding to the live view-state list keeps each row's DataItemIndex equal to the list
		/// index used by the handlers.
		/// </summary>
		private void Bind()
		{
			this.ParametersGridView.DataSource = this.ParametersState;
			this.ParametersGridView.DataBind();
		}
	}
}
