/*
 * Lets the user fill in argument values for a database function and hands the finished call text
 * back to the opening window. Request["spFunc"] holds the function, and Edit=1 marks an existing
 * call whose arguments are parsed out so the grid can show them. OnPreRender asks the
 * administration service for the function's parameters and binds one grid row per parameter. Each
 * row gets a button that opens the expression wizard and writes into that row's text box. On
 * update, the row values are joined into name(arg1,arg2) and returned through parent.returnValue
 * before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.FlowChart;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using GridView = SelleZo.Sequence.Design.Web.UI.WebControls.GridView;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
	public partial class SqlFunctionDefinitionWizard : ActivityPage
	{
		List<SqExpression> parametersValue;

		string FunctionExpression
		{
			get
			{
				if (String.IsNullOrEmpty(Request["spFunc"]))
					return String.Empty;

				return Request["spFunc"].Trim();
			}
		}

		string FunctionName
		{
			get
			{
				string value = FunctionExpression;
				// In edit mode the request holds a whole call, so only the text before the first
				// '(' is the name. For a new function the whole value is taken as the name.
				// Example: "GetTotal(1,2)" becomes "dbo.GetTotal", while "DBO.x" keeps its own
				// prefix.
				if (!IsNew && value.IndexOf('(') > -1)
					value = value.Substring(0, value.IndexOf('('));

				return (value.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? "" : "dbo.") + value;
			}
		}

		List<SqExpression> ParametersValue
		{
			get
			{
				EnsureParameters();
				return this.parametersValue;
			}
		}

		bool IsNew
		{
			get { return Request["Edit"] != "1"; }
		}

		/// <summary>
		/// Fills parametersValue from the text between the first '(' and the last ')'. A top-level
		/// argument runs up to the next comma, and a brace block is kept whole, nested braces and
		/// quoted text included, so commas inside it don't split it. Example: "f(1,{a,'x}'},b)"
		/// gives "1", "{a,'x}'}" and "b".
		/// </summary>
		void EnsureParameters()
		{
			if (parametersValue == null)
			{
				// A new function has no arguments to parse, so the field stays null and every row
				// starts empty.
				if (IsNew)
					return;

				int openingIndex = FunctionExpression.IndexOf("(");
				int closingIndex = FunctionExpression.LastIndexOf(")");

				string text = FunctionExpression.Substring((openingIndex + 1), closingIndex - 1 - openingIndex);

				Stack<int> scope = new Stack<int>();

				List<SqExpression> condition = new List<SqExpression>();

				bool openQuote = false;

				for (int r = text.Length, i = 0; i < r; i++)
				{
					char c = text[i];

					switch (c)
					{
						case ',':
							continue;

						case '{':
							if (openQuote)
								continue;

							scope.Push(i);
							break;

						case '}':
							if (openQuote)
								continue;

							// A closing brace yields a value only when it ends the outermost
							// block; inner closing braces just pop their start.
							int beg = scope.Any() ? scope.Pop() : -1;

							if (scope.Count == 0)
							{
								string consequence = text.Substring(beg, i - beg + 1);
								condition.Add(SqExpression.String(consequence));
							}
							break;

						default:
							if (scope.Count > 0)
							{
								if (c == '"' || c == '\'')
								{
									// Inside a block, a quote skips ahead to its matching quote,
									// so braces in quoted text don't change the nesting.
									char openQuoteChar = c;
									do
									{
										++i;
										c = text[i];
									}
									while (openQuoteChar != c);
								}
							}
							else
							{
								int length;
								int idx = text.IndexOf(',', i);

								if (idx == -1)
									length = text.Length - i;
								else
									length = idx - i;

								condition.Add(SqExpression.String(text.Substring(i, length)));
								// Jumping to the comma lets the loop's own increment step over it.
								i += length;
							}
							break;
					}
				}

                // When no arguments are found the field stays null, so the parse runs again on the
                // next access.
                if (condition.Count > 0)
                    parametersValue = condition;
			}
		}

        IAdministrationService AdministrationService
        {
            get { return this.GetService<IAdministrationService>(); }
        }

        GridView parametersGrid { get { return wizardForm.WizardPages[0].FindControl<GridView>("parametersGrid"); } }

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

            // Wired on each request, because event handlers are not kept between postbacks.
            parametersGrid.RowDataBound += OnGridRowDataBound;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

            wizardForm.WizardPages[0].FindControl<Label>("functionName").Text = SelleZo.Sequence.Web.Security.AntiXss.HtmlEncode(FunctionName + "()");

			string returnParameterName = null;
			// The returned parameter collection becomes the grid's data source, one row per
			// parameter.
			DbParameterCollection parameters = AdministrationService.GetSpParameters(FunctionName, out returnParameterName);

			parametersGrid.DataSource = parameters;
			parametersGrid.DataBind();
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
		    if (!Page.IsValid)
		        return;

		    List<string> arguments = new List<string>();
		    foreach (GridViewRow row in parametersGrid.Rows)
		    {
		        var valueTextBox = row.FindControl<TextBox>("txtValue");
		        // Each value is joined into the call text as entered.
		        arguments.Add(valueTextBox.Text);
		    }

		    string value = string.Format("{0}({1})", FunctionName, string.Join(",", arguments.ToArray()));

		    var script = new StringBuilder();
		    // JavaScriptStringEncode escapes the call text so it fits inside the single-quoted
		    // script literal.
		    script.AppendFormat("parent.returnValue='{0}';", HttpUtility.JavaScriptStringEncode(value));
		    script.Append("top.closeDialog(window);");

		    // The key includes UniqueID, so the block is registered once per control.
		    this.Page.ClientScript.RegisterClientScriptBlock(typeof (Page), "close" + this.UniqueID, script.ToString(), true);
		}

		protected void OnGridRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
                var nameLabel = e.Row.FindControl<Label>("lblName");
                var typeLabel = e.Row.FindControl<Label>("lblType");
                var txtValue = e.Row.FindControl<TextBox>("txtValue");
                var btnValueExpression = e.Row.FindControl<Button>("btnValueExpression");

				DbParameter parameter = (e.Row.DataItem as DbParameter);

				nameLabel.Text = parameter.ParameterName;
				typeLabel.Text = parameter.DbType.ToString();

				// Saved arguments map to rows by position: the first parsed argument fills the
				// first parameter row, and rows beyond the parsed count stay empty.
				if (ParametersValue != null && e.Row.RowIndex < ParametersValue.Count)
				{
					txtValue.Text = ParametersValue[e.Row.RowIndex].ToString();
				}

				// Each row gets its own expression wizard, typed from the parameter's DbType, and
				// the wizard writes its result into this row's text box through its client id.
				var wizardOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity)
				{
				    PageTitle = "Function Call Expression",
				    WizardTitle = "Function Call Expression",
				    ExpressionType = System.Web.UI.WebControls.Parameter.ConvertDbTypeToTypeCode(parameter.DbType),
				    ClientValueControl = txtValue.ClientID,
				    ExpressionFormat = SqExpressionFormat.Object
				};

				btnValueExpression.OnClientClick = Page.ClientScript.GetShowModalDialogReference(wizardOptions);
			}
		}
	}
}
