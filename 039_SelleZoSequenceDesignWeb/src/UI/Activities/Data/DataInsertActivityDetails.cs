/*
 * Edits a data insert activity in the web designer. The user picks a target entity-bound activity
 * from the workflow, one of its table queries and a source query expression, then fills a grid
 * that maps query fields to value expressions. Two lists live in ViewState so they survive
 * postbacks: the target query's insertable fields and the working assignments. The first load
 * copies the activity's assignments into that working list, and the first pre-render fills the
 * selectors from the activity and adds rows for required fields. Grid events then edit the list by
 * row index and rebind, and SaveTo writes it back only when the page is valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
	public class DataInsertActivityDetails : ActivityDesignerView
	{
		protected UpdatePanel DataInsertActivityDetailsUpdatePanel;
		protected DropDownList TargetActivityDropDownList;
		protected DropDownList TargetQueryDropDownList;
		protected TextBox SourceQueryTextBox;
		protected Button SourceQueryExpressionButton;
		protected RequiredFieldValidator SourceQueryRequiredFieldValidator;
		protected CustomValidator SourceQueryValidator;
		protected GridView AssignmentsGrid;
		protected LinkButton AddRowButton;
		protected CustomValidator QueryFieldNonEmptyExpressionsValidator;

		/// <summary>
		/// The cast throws InvalidCastException if the host is editing an element that is not a
		/// DataInsertActivity.
		/// </summary>
		private DataInsertActivity Activity
		{
			get { return (DataInsertActivity)Host.WorkflowElement; }
		}

		/// <summary>
		/// Null means no target query is resolved, which is different from a query with no fields:
		/// both the add-row check and row binding test for null. Only RetrieveTargetQueryProperties
		/// sets it.
		/// </summary>
		private List<DataActivityQueryField> QueryFields
		{
			get { return ViewState["QueryFields"] as List<DataActivityQueryField>; }
			set { ViewState["QueryFields"] = value; }
		}

		/// <summary>
		/// The getter creates and stores an empty list on first use, so callers can Add or RemoveAt
		/// without a null check, and those in-place edits stay in ViewState.
		/// </summary>
		private List<DataActivityQueryFieldAssignment> Assignments
		{
			get
			{
				List<DataActivityQueryFieldAssignment> assignments = ViewState["Assignments"] as List<DataActivityQueryFieldAssignment>;
				if ( assignments == null )
				{
					assignments = new List<DataActivityQueryFieldAssignment>();
					ViewState["Assignments"] = assignments;
				}
				return assignments;
			}
			set
			{
				ViewState["Assignments"] = value;
			}
		}

		protected override void OnLoad( EventArgs e )
		{
			if ( !Initialized )
			{
				// Before the first pre-render, the activity's assignments go into a new list;
				// later postbacks work only from that ViewState list.
				Assignments = this.Activity.QueryFieldAssignments.ToList<DataActivityQueryFieldAssignment>();
			}
		}

		protected override void OnPreRender( EventArgs e )
		{
			DataInsertActivity activity = this.Activity;

			if ( !Initialized )
			{
				// Every activity in the workflow that implements IEntityBoundActivity can be a
				// target, sorted by name. When there is none, the selectors stay empty and only
				// the assignment grid is filled.
				List<IEntityBoundActivity> activities = Activity.Workflow.Activities
					.OfType<IEntityBoundActivity>()
					.OrderBy( a => a.Name ).ToList();

				if ( activities.Count() > 0 )
				{
					foreach ( IEntityBoundActivity a in ( activities ) )
						TargetActivityDropDownList.Items.Add( new ListItem( a.Name, a.Id.ToString() ) );

					// Defaults to the alphabetically first target. It is replaced when the
					// drop-down holds the saved target's id; an unset target searches for the
					// Guid.Empty text instead.
					IEntityBoundActivity selectedActivity = activities.FirstOrDefault();

					Guid targetActivityId = activity.TargetActivity == null ? Guid.Empty : activity.TargetActivity.ToId;
					if ( TargetActivityDropDownList.TrySetSelectedValue( targetActivityId.ToString() ) )
						selectedActivity = activities.Single( a => a.Id == targetActivityId );

					if ( selectedActivity != null )
					{
						PopulateTargetQueries( selectedActivity );
						// If the saved query name is not among the rebuilt items, the first query
						// is selected.
						if ( !TargetQueryDropDownList.TrySetSelectedValue( activity.TargetQueryName ) && TargetQueryDropDownList.Items.Count > 0 )
							TargetQueryDropDownList.SelectedIndex = 0;
					}

					SourceQueryTextBox.Text = activity.SourceQuery == null ? String.Empty : activity.SourceQuery.ToString();

					// This must follow both selections, because it reads their SelectedValue to
					// load QueryFields, and PopulateAssignment needs those fields.
					RetrieveTargetQueryProperties();
				}

				PopulateAssignment();

				Initialized = true;
			}

			// The source-query button opens the expression wizard in a modal dialog, which writes
			// its result into SourceQueryTextBox on the client.
			WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions( Page, ( Workflow )activity.Parent, activity );
			options.PageTitle = "Select Query";
			options.WizardTitle = "Query";
			options.ClientValueControl = SourceQueryTextBox.ClientID;
			options.ExpressionFormat = SqExpressionFormat.String;
			options.CancelPostBack = false;
			options.AllowComplexTypeSelection = true;
			SourceQueryExpressionButton.OnClientClick = ScriptManager.GetCurrent( this.Page ).GetShowModalDialogReference( options );

			// Rows can be added only while the grid has fewer rows than the query has fields. For
			// example, with 5 fields and 5 rows the button is disabled.
			bool addRowsAllowed = QueryFields != null && AssignmentsGrid.Rows.Count < QueryFields.Count;
			bool targetQuerySelected = !string.IsNullOrEmpty( TargetQueryDropDownList.Text );
			AddRowButton.Enabled = addRowsAllowed && targetQuerySelected;
		}

		public override void SaveTo( Activity workflowElement )
		{
			// On an invalid page nothing is written, and base.SaveTo is skipped as well.
			if ( !Page.IsValid )
			{
				return;
			}
			DataInsertActivity activity = ( DataInsertActivity )workflowElement;

			Guid targetActivityId;
			// A selection that is not a GUID, such as that of an empty list, clears the target
			// reference.
			activity.TargetActivity = GuidUtil.TryParse( TargetActivityDropDownList.SelectedValue, out targetActivityId ) ? new ActivityReference( targetActivityId ) : null;
			activity.TargetQueryName = TargetQueryDropDownList.SelectedValue;
			activity.SourceQuery = ( SqExpression )SourceQueryTextBox.Text;

			// The activity's assignments are replaced as a whole by the working list, in grid
			// order.
			activity.QueryFieldAssignments.Clear();
			foreach ( DataActivityQueryFieldAssignment assignment in Assignments )
			{
				activity.QueryFieldAssignments.Add( assignment );
			}

			base.SaveTo( workflowElement );
		}

		/// <summary>
		/// Keeps existing rows and adds an empty-expression row for each required field that has
		/// none, then binds the grid. For example, with rows for A and required fields A and B, a
		/// row for B is appended. Matching on DataSourceName ignores case. When QueryFields is
		/// null, the list is only rebound.
		/// </summary>
		private void PopulateAssignment()
		{
			if ( Assignments.Count > 0 && QueryFields != null )
			{
				var newAssignments = new List<DataActivityQueryFieldAssignment>( Assignments );
				// This branch runs only once a target query has been resolved.
				foreach ( DataActivityQueryField queryField in QueryFields.Where( qf => qf.IsRequired ) )
					if ( !newAssignments.Any( a => a.FieldName.Equals( queryField.DataSourceName, StringComparison.OrdinalIgnoreCase ) ) )
						newAssignments.Add( new DataActivityQueryFieldAssignment() { FieldName = queryField.DataSourceName, Value = ( SqExpression )string.Empty } );
				// A new list replaces the ViewState entry rather than changing the old one.
				Assignments = newAssignments;
			}
			else if ( Assignments.Count == 0 && QueryFields != null )
			{
				// An empty list gets one row for each required field, in QueryFields order.
				Assignments.AddRange( QueryFields.Where( qf => qf.IsRequired ).Select( qf => new DataActivityQueryFieldAssignment() { FieldName = qf.DataSourceName, Value = ( SqExpression )string.Empty } ) );
			}

			AssignmentsGrid.DataSource = Assignments;
			AssignmentsGrid.DataBind();
		}

		protected void OnSourceQueryTexBoxTextChanged( object sender, EventArgs e )
		{
			RebindAssignmentGrid();
		}

		/// <summary>
		/// The source query is valid only if the text converts to an expression and parses in the
		/// activity's parse context; any exception marks it invalid. The grid is rebound in both
		/// cases.
		/// </summary>
		protected void OnSourceQueryValidatorServerValidate( object source, ServerValidateEventArgs args )
		{
			try
			{
				args.IsValid = true;
				SqExpression sourceQuery = ( SqExpression )args.Value;
				DataInsertActivity activity = this.Activity;
				ExpressionParseContext parseContext = ExpressionParseContext.Create( activity );
				var body = sourceQuery.Parse( parseContext ).Body;
			}
			catch
			{
				args.IsValid = false;
			}
			RebindAssignmentGrid();
		}

		protected void OnAddRowButtonClick( object sender, EventArgs e )
		{
			// Nothing is added when no field is left unassigned.
			var queryField = QueryFields == null ? null : QueryFields.Where( qf => !Assignments.Any( a => a.FieldName == qf.DataSourceName ) ).FirstOrDefault();
			if ( queryField == null )
				return;
			// The new row has a null Value, so the empty-expression validator blocks saving until
			// it is filled. The flag makes the grid's pre-render focus this last row.
			Assignments.Add( new DataActivityQueryFieldAssignment() { FieldName = queryField.DataSourceName, Value = null } );
			scrollToBottomRow = true;

			RebindAssignmentGrid();
		}

		protected void OnQueryFieldsDropDownSelectedIndexChanged( object sender, EventArgs e )
		{
			DropDownList queryFieldsDropDownList = ( DropDownList )sender;
			IDataItemContainer dataItemContainer = queryFieldsDropDownList.NamingContainer as IDataItemContainer;
			// The grid is bound straight to Assignments, so DataItemIndex is the row's position in
			// that list.
			Assignments[dataItemContainer.DataItemIndex].FieldName = queryFieldsDropDownList.SelectedValue;
			RebindAssignmentGrid();
		}

		protected void OnValueExpressionTextBoxTextChanged( object sender, EventArgs e )
		{
			TextBox valueExpressionTextBox = ( TextBox )sender;
			IDataItemContainer dataItemContainer = valueExpressionTextBox.NamingContainer as IDataItemContainer;
			// Empty text is stored as null, which the empty-expression validator rejects.
			Assignments[dataItemContainer.DataItemIndex].Value = ( SqExpression )( string.IsNullOrEmpty( valueExpressionTextBox.Text ) ? null : valueExpressionTextBox.Text );
			RebindAssignmentGrid();
		}

		protected void OnValueExpressionButtonClick( object sender, EventArgs e )
		{
			RebindAssignmentGrid();
		}

		/// <summary>
		/// For each data row: a required field is locked to one item and loses its delete button.
		/// Other rows choose from unassigned fields plus their own. A field that cannot be matched
		/// shows as "?name?". The row's expression button is also wired to the wizard, using the
		/// current source query text as the data source path.
		/// </summary>
		protected void OnAssignmentsGridRowDataBound( object sender, GridViewRowEventArgs e )
		{
			if ( e.Row.RowType == DataControlRowType.DataRow )
			{
				DataInsertActivity activity = this.Activity;
				DataActivityQueryFieldAssignment assignment = e.Row.DataItem as DataActivityQueryFieldAssignment;
				DropDownList queryFieldsDropDown = e.Row.FindControl<DropDownList>( "QueryFieldsDropDown" );
				if ( QueryFields != null && QueryFields.Count > 0 )
				{
					// SingleOrDefault throws if two required fields share a DataSourceName.
					DataActivityQueryField requiredQueryField = QueryFields.SingleOrDefault( q => q.DataSourceName == assignment.FieldName && q.IsRequired == true );
					if ( requiredQueryField != null )
					{
						queryFieldsDropDown.Items.Clear();
						queryFieldsDropDown.Items.Add( new ListItem( requiredQueryField.Name, requiredQueryField.DataSourceName ) );
						e.Row.FindControl<ImageButton>( "DeleteButton" ).Visible = false;
					}
					else
					{
						// For example, with fields A, B and C and rows for A and B, row B's list
						// offers B and C.
						queryFieldsDropDown.DataSource = QueryFields.Where( qf =>
							!Assignments.Any( a => a.FieldName == qf.DataSourceName ) || qf.DataSourceName == assignment.FieldName ).OrderBy( qf => qf.Name );
						queryFieldsDropDown.DataBind();
						string selectedValue = assignment.FieldName ?? String.Empty;
						if ( !queryFieldsDropDown.TrySetSelectedValue( selectedValue ) )
						{
							// This placeholder covers a field that is not among the choices, for
							// example after the target query changed.
							queryFieldsDropDown.Items.Insert( 0, new ListItem( "?" + assignment.FieldName + "?" ) );
							queryFieldsDropDown.SelectedIndex = 0;
						}
					}
				}
				else
				{
					// With no known fields, the row shows only the placeholder for its field name.
					queryFieldsDropDown.Items.Add( new ListItem( "?" + assignment.FieldName + "?" ) );
				}

				string valueText = assignment.Value == null ? String.Empty : assignment.Value.ToString();
				TextBox valueExpressionTextBox = e.Row.FindControl<TextBox>( "ValueExpressionTextBox" );
				valueExpressionTextBox.Text = valueText;

				Button valueExpressionButton = e.Row.FindControl<Button>( "ValueExpressionButton" );
				WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions( Page, ( Workflow )this.Activity.Parent, activity );
				options.PageTitle = "Insert Data";
				options.WizardTitle = "Expression";
				options.ClientValueControl = valueExpressionTextBox.ClientID;
				options.ExpressionFormat = SqExpressionFormat.String;
				options.DataSourcePath = new[] { SourceQueryTextBox.Text };
				options.CancelPostBack = false;
				valueExpressionButton.OnClientClick = ScriptManager.GetCurrent( Page ).GetShowModalDialogReference( options );
			}
		}

		protected void OnTargetActivityDropDownListSelectedIndexChanged( object sender, EventArgs e )
		{
			// new Guid throws on text that is not a GUID, and Single throws when no entity-bound
			// activity has that id.
			Guid selectedActivityId = new Guid( TargetActivityDropDownList.SelectedValue );
			IEntityBoundActivity selectedActivity = Activity.Workflow.Activities
				.OfType<IEntityBoundActivity>()
				.Single( a => a.Id == selectedActivityId );

			// The queries must be rebuilt first so the lookup reads the new selection. Existing
			// assignments are kept as they are and only rebound; no required rows are added here.
			PopulateTargetQueries( selectedActivity );
			RetrieveTargetQueryProperties();
			RebindAssignmentGrid();
		}

		protected void OnTargetQueryDropDownListSelectedIndexChanged( object sender, EventArgs e )
		{
			RetrieveTargetQueryProperties();
			// Unlike a change of target activity, this adds rows for the new query's required
			// fields.
			PopulateAssignment();
			RebindAssignmentGrid();
		}

		protected void OnDeleteButtonClick( object sender, ImageClickEventArgs e )
		{
			IDataItemContainer dataItemContainer = ( ( Control )sender ).NamingContainer as IDataItemContainer;
			if ( dataItemContainer != null )
			{
				// Rows are removed by index; required rows cannot reach this because their delete
				// button is hidden.
				Assignments.RemoveAt( dataItemContainer.DataItemIndex );
				RebindAssignmentGrid();
			}
		}

		/// <summary>
		/// Lists the default entity model's table queries, sorted by display name, then the table
		/// queries of each aliased imported container. An item's value is the query's local name,
		/// or "ref:alias/name" for an imported one. It returns true on every path, and the list is
		/// empty when there is no default model.
		/// </summary>
		private bool PopulateTargetQueries( IEntityBoundActivity selectedActivity )
		{
			TargetQueryDropDownList.Items.Clear();

			var defaultEntityModel = selectedActivity.DataModel.GetDefaultEntityModel();
			if ( defaultEntityModel == null )
				return true;

			foreach ( var query in defaultEntityModel.DefaultContainer.Queries.Where( q => q.TypeKind == EntityQueryTypeKind.Table ).OrderBy( q => q.DisplayName ) )
				TargetQueryDropDownList.Items.Add( new ListItem( query.DisplayName, query.Name.LocalName ) );

			foreach ( var importedType in defaultEntityModel.ContextType.GetCustomAttributes( typeof( DataAnnotations.EntityImportAttribute ), true ).OfType<DataAnnotations.EntityImportAttribute>() )
			{
				if ( !string.IsNullOrEmpty( importedType.Alias ) )
				{
					// For example, alias "Sales" looks up container "ref:Sales" and adds the text
					// "Sales/Orders" with the value "ref:Sales/Orders".
					string alias = "ref:" + importedType.Alias;
					var container = defaultEntityModel.GetContainer( alias );

					if ( container != null )
					{
						foreach ( var query in container.Queries.Where( q => q.TypeKind == EntityQueryTypeKind.Table ).OrderBy( q => q.DisplayName ) )
							TargetQueryDropDownList.Items.Add( new ListItem( importedType.Alias + "/" + query.Name.LocalName, alias + "/" + query.Name.LocalName ) );
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Sets QueryFields from the selected target and query, and sets it to null whenever either
		/// cannot be resolved. Fields are insertable members, non-system ones first (false sorts
		/// before true), then by name.
		/// </summary>
		private void RetrieveTargetQueryProperties()
		{
			DataInsertActivity activity = this.Activity;
			Guid selectedActivityId;
			if ( GuidUtil.TryParse( TargetActivityDropDownList.SelectedValue, out selectedActivityId ) )
			{
				try
				{
					selectedActivityId = new Guid( TargetActivityDropDownList.SelectedValue );
					// Any exception from here on, such as Single finding no match or a null lookup
					// result, goes to the catch, which shows a message.
					IEntityBoundActivity selectedActivity = activity.Workflow.Activities.Single( a => a.Id == selectedActivityId ) as IEntityBoundActivity;
					if ( !string.IsNullOrEmpty( TargetQueryDropDownList.SelectedValue ) )
					{
						var query = selectedActivity.DataModel.GetDefaultEntityModel().GetQuery( TargetQueryDropDownList.SelectedValue );
						if ( query != null )
							QueryFields = query.ElementType.PersistentMembers.Where( m => m.IsInsertable ).OrderBy( m => m.IsSystem ).ThenBy( m => m.Name ).Select( m => new DataActivityQueryField() { Name = m.DisplayName, DataSourceName = m.DataSourceName, IsRequired = IsRequired( m ) } ).ToList();
						else
							QueryFields = null;
					}
					else
					{
						QueryFields = null;
					}
				}
				catch
				{
					GetService<IUIService>().ShowMessage( "The query could not be parsed, please make sure you select a table query." );
					QueryFields = null;
				}
			}
			else
			{
				QueryFields = null;
			}
		}

		/// <summary>
		/// A property is required if it is a system property whose data source name is not
		/// "fldAIId", or a primary key that is not an identity. For example, a non-identity primary
		/// key is required and an identity key is not.
		/// </summary>
		private static bool IsRequired( EntityProperty entityProperty )
		{
			bool isRequiredSystemField = entityProperty.DataSourceName != "fldAIId" && entityProperty.IsSystem;
			bool isNotIdentityPrimaryKey = entityProperty.IsPrimaryKey && !entityProperty.IsIdentity;
			return isRequiredSystemField || isNotIdentityPrimaryKey;
		}

		/// <summary>
		/// Each rebind raises OnAssignmentsGridRowDataBound for every row, which rebuilds its
		/// selectors and wizard options.
		/// </summary>
		private void RebindAssignmentGrid()
		{
			AssignmentsGrid.DataSource = Assignments;
			AssignmentsGrid.DataBind();
		}

		/// <summary>
		/// Fails on the first assignment whose value is null or SqExpression.Empty, and names that
		/// field in the error message.
		/// </summary>
		protected void OnQueryFieldNonEmptyExpressionsValidatorServerValidate( object source, ServerValidateEventArgs args )
		{
			foreach ( DataActivityQueryFieldAssignment assignment in Assignments )
			{
				if ( assignment.Value == null || assignment.Value == SqExpression.Empty )
				{
					args.IsValid = false;
					QueryFieldNonEmptyExpressionsValidator.ErrorMessage = string.Format( "The field {0} value is empty", assignment.FieldName );
					break;
				}
			}
			RebindAssignmentGrid();
		}

		/// <summary>
		/// After a row is added, this focuses the value box of the last row, which is the new one.
		/// </summary>
		protected void OnAssignmentsGridPreRender( object sender, EventArgs e )
		{
			if ( AssignmentsGrid.Rows.Count > 0 )
			{
				if ( scrollToBottomRow )
				{
					TextBox valueExpressionTextBox = AssignmentsGrid.Rows[AssignmentsGrid.Rows.Count - 1].FindControl<TextBox>( "ValueExpressionTextBox" );
					if ( valueExpressionTextBox != null )
					{
						valueExpressionTextBox.Focus();
					}
				}
			}
		}

		/// <summary>
		/// An ordinary field, not kept in ViewState, so it is false again on each request unless a
		/// row was added in that request.
		/// </summary>
		private bool scrollToBottomRow = false;
	}
}
