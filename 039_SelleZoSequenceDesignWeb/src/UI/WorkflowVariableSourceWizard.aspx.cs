/*
 * Dialog in which the user picks a workflow expression as the source of a variable; it returns the
 * result to the opener as text of the form expression|type|flag. The tree view is set up on the
 * first load and, unless Searchable is set, hides workflow variables and non-operational
 * activities; the page's workflow is its runtime argument. On finish, the expression's type is
 * compared with the destination type from the query string, and one of three closing scripts is
 * registered.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
	using System;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Design;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Expressions;
	using SelleZo.Sequence.Forms.Core;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Utility;
	using UnitedForms = SelleZo.Sequence.Forms;
	using SelleZo.Sequence.Design.Web.UI.Expressions;
	using SelleZo.Sequence.Design.Web.UI.Dynamic;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Web;
	using System.ComponentModel;

	public partial class WorkflowVariableSourceWizard : WorkflowPage
	{
		/// <summary>
		/// Gets or sets a value indicating whether the tree view should support search.
		/// </summary>
		public bool Searchable { get; set; }

		public bool Propagates { get; set; }

		#region Page Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The tree, the text box and the clear button are set up only on the first request.
			if (!Page.IsPostBack)
			{
				var expTreeView = WizardForm.ActivePage.FindControl<ExpressionTreeView>("WfExpTreeView");
				var modifyButton = WizardForm.ActivePage.FindControl<WizardButton>("ModifyButton");
				var removeButton = WizardForm.ActivePage.FindControl<WizardButton>("RemoveButton");
				var addButton = WizardForm.ActivePage.FindControl<WizardButton>("AddButton");
				var exprTextBox = WizardForm.ActivePage.FindControl<TextBox>("txtExpression");
				var removeHtmlButton = WizardForm.ActivePage.FindControl<System.Web.UI.WebControls.Button>("btnRemove");

				expTreeView.ExcludeStatistics = false;
				expTreeView.ExcludeWorkflowProperties = false;
				expTreeView.ExcludeActivityProperties = false;
				// The tree lists only activities of these types.
				expTreeView.ActivityTypesFilter = new Type[] { typeof(IFormActivity), typeof(IFormDefinition), typeof(ListenerActivity), typeof(IDynamicMethodActivity) };

				exprTextBox.Text = Request.QueryString["exprValue"];
				// Read-only, so the expression can only be set through the tree; unlike a disabled
				// box, its value still posts back.
				exprTextBox.Attributes.Add("readonly", "readonly");
				// Clears the box in the browser; returning false stops the button's postback.
				removeHtmlButton.Attributes.Add("onclick", "document.getElementById(\"" + exprTextBox.ClientID + "\").value = \"\"; return false;");

			}

		}

		#endregion

		protected void FinishButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			TextBox workflowExpression = this.WizardForm.ActivePage.FindControl<TextBox>("txtExpression");
			SqExpression expression = SqExpression.Object(workflowExpression.Text);

			string retVal = string.Empty;
			string script = string.Empty;
			try
			{
				// An empty expression closes the dialog with an empty return value and skips all
				// type checks.
				if (expression == SqExpression.Empty)
					script = "window.returnValue = \"\";\ntop.closeDialog(window);";
				else
				{
					// Nullable is stripped, so an Int32? expression counts as System.Int32.
					Type expressionReturnType = TypeUtil.GetNonNullableType(
						expression.Parse(this.Workflow).Body.Type);

					// Type.GetType returns null for a name it cannot resolve, so ?? falls back to
					// the expression's own type; the names then match and the first branch is
					// taken.
					Type destinationType = (string.IsNullOrEmpty(Request.QueryString["exprClrType"]) ? null : Type.GetType(Request.QueryString["exprClrType"])) ?? expressionReturnType;

					if (expressionReturnType.FullName == destinationType.FullName)
					{
						// Exact match closes at once with flag true, e.g.
						// "expr|System.Int32|true".
						retVal = string.Format("{0}|{1}|true", workflowExpression.Text, destinationType.FullName);
						script = string.Format("window.returnValue = {0};\ntop.closeDialog(window);",
							JsUtil.EncloseJsValueString(retVal));
					}
					else if (IsTypeConvertibleToOtherType(expressionReturnType, destinationType))
					{
						// Example: an Int32 expression with a String destination is not
						// assignable, but Int32's converter can convert to string, so after
						// confirmation the opener gets "expr|System.String|false" and the value is
						// converted to the destination type.
						retVal = JsUtil.EncloseJsValueString(string.Format("{0}|{1}|false",
							workflowExpression.Text, destinationType.FullName));

						script = "if (confirm(\"To complete the action, the selected type will be converted to the type of its destination variable. Proceed with this action?\"))\n" +
							"{\n" +
							"\twindow.returnValue = " + retVal + ";\n" +
							"\ttop.closeDialog(window);\n" +
							"}";

					}
					else
					{
						// No conversion exists, so the expression's own type is returned with flag
						// true; per the confirm text, the destination variable takes the field's
						// type.
						retVal = JsUtil.EncloseJsValueString(string.Format("{0}|{1}|true",
							workflowExpression.Text, expressionReturnType.FullName));

						script = "if (confirm(\"The type of the field that you've selected cannot be converted to the type of its destination variable. Would you like to convert the type of the destination variable to the type of the field?\"))\n" +
							"{\n" +
							"\twindow.returnValue = " + retVal + ";\n" +
							"\ttop.closeDialog(window);\n" +
							"}";
					}
				}
				// Registered only when no exception occurred; otherwise the dialog stays open.
				Page.ClientScript.RegisterStartupScript(typeof(WorkflowVariableSourceWizard), "VariableSourceWizard", script, true);
			}
			catch (Exception ex)
			{
				// Errors go only to the event log and the design-time trace; the user sees no
				// message.
				DiagnosticUtility.EventLog.LogError(ex.Message);
				DiagnosticUtility.Designtime.TraceEvent(System.Diagnostics.TraceEventType.Error, ex.Message);
			}
		}


		/// <summary>
		/// This method checks if a value of one type is implicitly convertible to another.
		/// </summary>
		/// <param name="fromType">The type of the value that we need to convert.</param>
		/// <param name="toType">The type that we need to convert to.</param>
		/// <returns><c>true</c> if the type can be converted; otherwise, <c>false</c></returns>
		private bool IsTypeConvertibleToOtherType(Type fromType, Type toType)
		{
			//check if the fromType is derived from toType
			if (toType.IsAssignableFrom(fromType))
			{
				return true;
			}

			//check whether the fromType declares conversion to toType
			TypeConverter converter = TypeDescriptor.GetConverter(fromType);
			// GetConverter yields at least the base TypeConverter, which reports it can convert to
			// string, so every type counts as convertible to System.String.
			if (converter != null)
			{
				if (converter.CanConvertTo(toType))
					return true;
			}

			return false;
		}

		#region Event Handlers


		protected void OnWfExpTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
		{
			// When Searchable is true, every node populates.
			if (!Searchable)
			{
				if (e.Node is MemberExpressionTreeNode)
				{
					MemberExpressionTreeNode mNode = (MemberExpressionTreeNode)e.Node;
					if (mNode.MemberName == "Variables" && mNode.DeclaringType == typeof(WorkflowView))
					{
						// Cancelling keeps the Variables member of WorkflowView from expanding.
						e.Cancel = true;
						return;
					}
				}
				else if (e.Node is ActivityExpressionTreeNode)
				{
					// Activity nodes expand only for OperationalActivity instances.
					if (!(((ActivityExpressionTreeNode)e.Node).Activity is OperationalActivity))
						e.Cancel = true;
				}
			}
		}

		protected void OnWfExpTreeViewRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
		{
			// Expressions in the tree are evaluated against this page's workflow.
			e.RuntimeArguments = new object[] { Workflow };
		}
		#endregion
	}
}
