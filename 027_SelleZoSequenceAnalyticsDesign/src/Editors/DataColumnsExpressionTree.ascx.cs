/*
 * Shows an expression tree of a workflow's data, lets the user pick a node, and turns the pick
 * into a DataColumn raised through FieldSelected. The combo box lists the root component's
 * workflows and supplies the chosen one as the tree's runtime argument. The populating handler
 * decides which nodes may appear. On the client, NodeSelected writes the node's expression into a
 * hidden field and posts back with "SelectedField". That postback reaches RaisePostBackEvent,
 * which calls the method that parses the expression and builds the column.
 */
namespace SelleZo.Sequence.Analytics.Design.Editors
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Design.Web;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Expressions;
	using SelleZo.Sequence.Expressions;
	using SelleZo.Sequence.Expressions.Compilation;
	using SelleZo.Sequence.Obs;
	using SelleZo.Sequence.Utility;
	using Reporting.Data.Analytics;

	public partial class DataColumnsExpressionTree : UserControl, IPostBackEventHandler
	{
		/// <summary>
		/// Only these UserView members pass the populating filter; every other member of a user
		/// node stays hidden.
		/// </summary>
		private static string[] userViewMAllowedMembers = new string[] { "DisplayName", "Email", "FirstName", "LastName", "UserId", "UserName" };

		public event EventHandler<DataViewExpressionTreeEventArgs> FieldSelected;

		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set("Initialized", value); }
		}

		/// <summary>
		/// Requires the page to implement IComponentPage with a WorkflowSpace root component;
		/// otherwise the casts throw.
		/// </summary>
		private WorkflowCollection Workflows
		{
			get { return ((WorkflowSpace)((IComponentPage)this.Page).Host.RootComponent).Workflows; }
		}

		protected void OnExpressionTreeViewRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			// With no item picked yet the list shows its first workflow.
			e.RuntimeArguments = new object[] { Workflows[Math.Max(WorkflowComboBox.SelectedIndex, 0)] };
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The workflow list is bound only once per control lifetime, tracked in view state.
			if (!Initialized)
			{
				WorkflowComboBox.DataSource = Workflows;
				WorkflowComboBox.DataBind();
				Initialized = true;
			}

			RegisterClientScript();
		}

		/// <summary>
		/// Picks the column name in this order: the entity property's display name if the
		/// expression resolves to one; otherwise, after stripping Convert nodes, a member's name,
		/// the string key of a one-argument indexer (row["Amount"] gives "Amount"), or the raw
		/// expression text for other node kinds. A method call that isn't such an indexer leaves
		/// the name empty. The type is the table column's DbType when one is found, else it is
		/// converted from the expression's CLR type.
		/// </summary>
		protected virtual void OnExpressionTreeViewFieldSelected()
		{
			string columnName = string.Empty;
			string errorMessage = string.Empty;

			try
			{
				try
				{
					Expression expression = SqExpression.Object(ExpressionSelectedField.Value).Parse(new object[] { ExpressionTreeView.ParseContext }).Body;
					DbTableColumn tableColumn = ExpressionTreeView.ParseContext.Scope.Find(expression, typeof(DbTableColumn)) as DbTableColumn;
					EntityProperty entityProperty = ExpressionTreeView.ParseContext.Scope.Find(expression, typeof(EntityProperty)) as EntityProperty;
					// Read before unwrapping, so the type and nullability reflect the converted
					// expression even though the name comes from the inner node.
					Type expressionType = expression.Type;

					if (entityProperty != null)
					{
						columnName = entityProperty.DisplayName;
					}
					else
					{
						// Stripping casts lets Convert(x.Amount) be named "Amount".
						while (expression.NodeType == ExpressionType.Convert)
						{
							expression = ((UnaryExpression)expression).Operand;
						}

						if (expression is MemberExpression)
						{
							columnName = ((MemberExpression)expression).Member.Name;
						}
						else if (expression is MethodCallExpression)
						{
							MethodCallExpression methodCall = (MethodCallExpression)expression;
							if (methodCall.Method.Name == "get_Item" &&
								methodCall.Arguments.Count == 1 &&
								methodCall.Arguments[0].NodeType == ExpressionType.Constant &&
								methodCall.Arguments[0].Type == typeof(string))
							{
								columnName = (string)((ConstantExpression)methodCall.Arguments[0]).Value;
							}
						}
						else
						{
							columnName = ExpressionSelectedField.Value;
						}
					}

					DataColumn dataColumn = new DataColumn
					{
						Name = columnName,
						Expression = (SqExpression)ExpressionSelectedField.Value,
						Visible = true,
						Type = tableColumn != null ? tableColumn.DbType : DbTypeConvertor.ToDbType(expressionType),
						IsNullable = TypeUtil.IsNullableType(expressionType)
					};

					OnDataViewTreeFieldSelected(dataColumn);
				}
				catch (ExpressionParseException ex)
				{
					// The inner catches only choose the message and rethrow; the outer catch shows
					// it through the page's IUIService, so a failed pick is reported to the user
					// instead of breaking the postback.
					errorMessage = ex.Message;
					throw;
				}
				catch
				{
					errorMessage = "An error has occurred, the selected field is not available in design time";
					throw;
				}
			}
			catch (Exception)
			{
				IUIService uiService = (IUIService)((IServiceProvider)this.Page).GetService(typeof(IUIService));
				uiService.ShowError(errorMessage);
			}
		}

		protected virtual void RaisePostBackEvent(string eventArgument)
		{
			if (eventArgument == "SelectedField")
			{
				OnExpressionTreeViewFieldSelected();
			}
		}

		protected void OnWorkflowComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			// Invalidating the tree makes it rebuild against the newly selected workflow, which
			// the runtime handler supplies.
			ExpressionTreeView.Invalidate();
		}

		protected void OnExpressionTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
		{
			// Every node is hidden by default and shown only when a branch below sets Cancel back
			// to false.
			e.Cancel = true;

			if (e.Node is WorkflowPropertyExpressionTreeNode ||
				e.Node is ActivityPropertyExpressionTreeNode ||
				e.Node is DataFieldExpressionTreeNode)
			{
				e.Cancel = false;
				return;
			}

			if (e.Node is ActivityExpressionTreeNode)
			{
				// Activity nodes whose expression matches the form {…}.SourceActivity("…") stay
				// hidden; all other activity nodes are shown.
				Regex sourceActivityRegex = new Regex("\\{[^\\}]+\\}\\.SourceActivity\\(\\\"[^\\\"]+\\\"\\)");
				if (!sourceActivityRegex.IsMatch(e.Node.Expression))
				{
					e.Cancel = false;
					return;
				}
			}
			else if (e.Node is EntityQueryExpressionTreeNode)
			{
				if (IsCompatibleEntityQuery(((EntityQueryExpressionTreeNode)e.Node).EntityQuery))
				{
					e.Cancel = false;
					return;
				}
			}
			else if (e.Node is MemberExpressionTreeNode)
			{
				MemberExpressionTreeNode memberNode = (MemberExpressionTreeNode)e.Node;

				// WorkflowView members are shown except Extensions, and all ActivityView members
				// are shown.
				if (memberNode.DeclaringType == typeof(WorkflowView) && memberNode.MemberName != "Extensions")
				{
					e.Cancel = false;
					return;
				}

				if (memberNode.DeclaringType == typeof(ActivityView))
				{
					e.Cancel = false;
					return;
				}

				if (memberNode.DeclaringType == typeof(UserView) && userViewMAllowedMembers.Contains(memberNode.MemberName))
				{
					e.Cancel = false;
					return;
				}
			}
			else if (e.Node is EntityPropertyExpressionTreeNode && ((EntityPropertyExpressionTreeNode)e.Node).EntityProperty.IsPersistent)
			{
				e.Cancel = false;
			}
		}

		private void RegisterClientScript()
		{
			StringBuilder script = new StringBuilder();
			script.Append("function NodeSelected(value) {");
			script.AppendFormat("$('#{0}').val(value);", ExpressionSelectedField.ClientID);
			// Passing this control to GetPostBackEventReference routes the postback to
			// IPostBackEventHandler.RaisePostBackEvent with "SelectedField".
			script.Append(this.Page.ClientScript.GetPostBackEventReference(this, "SelectedField") + ";}");
			this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SelectedField", script.ToString(), true);

			ScriptManager.RegisterStartupScript(ExpressionTreeView, ExpressionTreeView.GetType(), "adjustTreeView",
				string.Format("AdjustToBodyHeight('#{0}');", ExpressionTreeView.ClientID), true);
		}

		private void OnDataViewTreeFieldSelected(DataColumn dataColumn)
		{
			if (FieldSelected != null)
			{
				FieldSelected(this, new DataViewExpressionTreeEventArgs(dataColumn));
			}
		}

		/// <summary>
		/// A query is compatible only when its data source kind is the enum default, it names no
		/// database, and its persistent members include both fldIActId and fldIWfId (compared
		/// case-insensitively). The second loop runs only after the first has found the activity
		/// column.
		/// </summary>
		private static bool IsCompatibleEntityQuery(EntityQuery query)
		{
			if (query.DataSource.TypeKind != default(EntityDataSourceTypeKind))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(query.DataSource.Database))
			{
				return false;
			}

			bool hasActivityId = false;
			foreach (EntityProperty property in query.ElementType.PersistentMembers)
			{
				if (string.Equals(property.DataSourceName, "fldIActId", StringComparison.OrdinalIgnoreCase))
				{
					hasActivityId = true;
					break;
				}
			}

			if (hasActivityId)
			{
				foreach (EntityProperty property in query.ElementType.PersistentMembers)
				{
					if (string.Equals(property.DataSourceName, "fldIWfId", StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Forwards to the protected virtual method so a subclass can change how postback arguments
		/// are handled.
		/// </summary>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			RaisePostBackEvent(eventArgument);
		}
	}

	/// <summary>
	/// Carries the DataColumn built from the selected node to FieldSelected handlers.
	/// </summary>
	public sealed class DataViewExpressionTreeEventArgs : EventArgs
	{
		public DataColumn DataColumn
		{
			get;
			private set;
		}

		public DataViewExpressionTreeEventArgs(DataColumn dataColumn)
		{
			DataColumn = dataColumn;
		}
	}
}
