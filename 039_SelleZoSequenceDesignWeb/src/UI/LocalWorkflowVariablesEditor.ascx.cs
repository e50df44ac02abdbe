/*
 * Edits a workflow's non-global variables in a grid and keeps the working list in view state so it
 * survives postbacks. The WorkflowVariables getter builds that list from the workflow the first
 * time it is read. After that, most handlers copy the grid's inputs back into the list with
 * EnsureDataSource, change the list, and call BindData. BindData's RowDataBound pass then writes
 * each item back into its row's controls. Handlers find items by the grid's RowIndex, so list
 * positions and grid rows must stay aligned. Custom validators check names, types, string lengths
 * and source expressions, and each row's edit button opens an expression wizard set up for that
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Specifications;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class LocalWorkflowVariablesEditor : WorkflowVariablesDesignerView
    {
        protected HiddenField VariablesHiddenField;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView grdWorkflowVariables;
        protected Label lblAddNewVariable;
        protected LinkButton lnkAddNewVariable;

        /// <summary>
        /// The list is built from the workflow only when view state holds none, so the first read
        /// fixes the snapshot. Later reads and the setter work on the stored list, and changes made
        /// to Workflow.Variables after that point are not picked up.
        /// </summary>
        internal override List<WorkflowVariableDataItem> WorkflowVariables
        {
            get
            {
                var variables = ViewState["WorkfowVariables"] as List<WorkflowVariableDataItem>;

                if (variables == null)
                {
                    variables = new List<WorkflowVariableDataItem>();

                    WorkflowVariableDataItem item = null;

					// Global variables are skipped, so list positions follow the local variables
					// in workflow order.
					foreach (WorkflowVariable v in Workflow.Variables.Where(v => !v.IsGlobal))
                    {
                        // A null name or alias becomes an empty string, and a null type becomes
                        // object. UsingMax is true only for a string variable without a size: a
                        // string with Size 100 gives false, a string with no Size gives true, and
                        // an int gives false.
                        item = new WorkflowVariableDataItem
                        {
                            Name = v.Name ?? string.Empty,
                            Alias = v.Alias ?? string.Empty,
                            SourceValue = ToStringUtil(v.SourceValue),
                            Type = v.Type ?? typeof(object),
                            IsGlobal = v.IsGlobal,
                            IsVisible = v.IsVisible,
                            Size = v.Size,
                            UsingMax = (v.Type == typeof(string) ? !v.Size.HasValue : false)
                        };

                        variables.Add(item);
                    }

                    ViewState["WorkfowVariables"] = variables;
                }

                return variables;
            }
            set { ViewState["WorkfowVariables"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // On postbacks the grid comes back from view state and the event handlers update it,
            // so initialisation runs only on the first request.
            if (!IsPostBack)
            {
                InitUI(false);
            }
        }

        /// <summary>
        /// Reports invalid when two rows share a name. It first copies the grid into the list and
        /// rebinds, so the check sees the names just typed. Names are compared with the default
        /// case-sensitive string comparer, so "a" and "A" both pass.
        /// </summary>
        protected void OnUniqueCaptionServerValidate(object source, ServerValidateEventArgs args)
        {
            EnsureDataSource();

            var dict = new Dictionary<string, WorkflowVariableDataItem>();

            bool ok = true;

            foreach (WorkflowVariableDataItem item in WorkflowVariables)
            {
                // The first repeat ends the loop: for the names x, y, x, the third item fails.
                if (dict.ContainsKey(item.Name))
                {
                    ok = false;
                    break;
                }
                else
                {
                    dict.Add(item.Name, item);
                }
            }

            args.IsValid = ok;
        }

        /// <summary>
        /// Checks that the type of the row's source expression converts to the type chosen in the
        /// drop-down. Empty source text passes without a check.
        /// </summary>
        protected void OnVariableTypeServerValidate(object source, ServerValidateEventArgs args)
        {
            var cv = (CustomValidator)source;

            // When the collection is empty, the validator with this ID is skipped so the
            // placeholder row does not fail.
            if (IsEmptyVariableCollection && cv.ID == "VariableTypeCustomValidator")
            {
                return;
            }

            try
            {
                var caption = cv.NamingContainer.FindControl<TextBox>("txtVariableCaption");
                var txtSource = cv.NamingContainer.FindControl<TextBox>("txtVariableSource");
                var ddlTypes = cv.NamingContainer.FindControl<DropDownList>("ddlVaiableTypes");

                if (txtSource.Text == string.Empty)
                {
                    return;
                }

                // The expression is parsed against the workflow and nullability is removed, so an
                // int? source is compared as int.
                var sourceType = SqExpression.Object(txtSource.Text).Parse(Workflow).Body.Type.GetNonNullableType();
                // The drop-down value is read as a type name. Type.GetType returns null when it
                // cannot resolve that name.
                var selected = Type.GetType(ddlTypes.SelectedValue);

                // The message is set before the check so that it names the row's caption.
                cv.ErrorMessage = string.Format("A type mismatch exists for the defined variable '{0}'.", caption.Text);

                args.IsValid = IsTypeConvertibleToOtherType(sourceType, selected);
            }
            catch (Exception ex)
            {
                // Any exception, such as a parse error, is logged, and args.IsValid is left as it
                // was.
                DiagnosticUtility.EventLog.LogError(ex.Message);
                DiagnosticUtility.Designtime.TraceEvent(TraceEventType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Fails only when the length box is empty. RowDataBound enables this validator only for
        /// string rows that do not use the maximum length. The controls are looked up two levels
        /// above the validator.
        /// </summary>
        protected void OnRequiredStringSizeCustomValidator(object source, ServerValidateEventArgs args)
        {
            var cv = source as CustomValidator;
            var txtLength = cv.Parent.Parent.FindControl<RadNumericTextBox>("txtStringLength");
            var caption = cv.Parent.Parent.FindControl<TextBox>("txtVariableCaption");

            cv.ErrorMessage = string.Format("\"{0}\": Set a Length or select Use Max. Length.", caption.Text);

            if (txtLength.Text == string.Empty)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Index 0 of the type drop-down counts as no type chosen.
        /// </summary>
        protected void OnRequiredTypeCustomValidator(object source, ServerValidateEventArgs args)
        {
            var cv = source as CustomValidator;
            var ddlVariabletypes = cv.Parent.Parent.FindControl<DropDownList>("ddlVaiableTypes");
            var caption = cv.Parent.Parent.FindControl<TextBox>("txtVariableCaption");

            cv.ErrorMessage = string.Format("Type is required for variable '{0}'.", caption.Text);

			// For the placeholder row, a type is demanded only once a caption has been typed, so
			// an untouched empty row passes.
			if (IsEmptyVariableCollection)
            {
                if (caption.Text != string.Empty)
                {
                    args.IsValid = false;
                }

                return;
            }

            if (ddlVariabletypes.SelectedIndex == 0)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Mirrors the type check. For the placeholder row, choosing a type without a caption
        /// fails; otherwise the caption must be non-empty.
        /// </summary>
        protected void OnVariableCaptionServerValidate(object source, ServerValidateEventArgs args)
        {
            var ddlVariabletypes = (source as CustomValidator).NamingContainer.FindControl<DropDownList>("ddlVaiableTypes");

			if (IsEmptyVariableCollection)
            {
                if (ddlVariabletypes.SelectedIndex != 0)
                {
                    args.IsValid = false;
                }

                return;
            }

            try
            {
                if (string.IsNullOrEmpty(args.Value))
                {
                    args.IsValid = false;
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message);
                DiagnosticUtility.Designtime.TraceEvent(TraceEventType.Error, ex.Message);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(lnkAddNewVariable);

            base.OnPreRender(e);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Source boxes are set read-only only while rendering, after every handler and binding
            // has run.
            foreach (GridViewRow gridViewRow in grdWorkflowVariables.Rows)
            {
                var txtSource = gridViewRow.FindControl<TextBox>("txtVariableSource");
                txtSource.ReadOnly = true;
            }

            base.Render(writer);
        }

        /// <summary>
        /// Changing a row's type resets its size: a string gets a default length of 255 and other
        /// types get no size.
        /// </summary>
        protected void ddlVaiableTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Grid values are copied without rebinding; the single rebind happens at the end,
            // after the item has been changed.
            EnsureDataSource(false);

            var ddlVaiableTypes = ((DropDownList)sender);
            var selectedType = ddlVaiableTypes.SelectedValue;

            var container = (GridViewRow)ddlVaiableTypes.NamingContainer;
            // The row index is used directly as the list index.
            var dataItem = WorkflowVariables[container.RowIndex];

            dataItem.Type = TypeNameToType(selectedType);
            dataItem.Size = null;

            if (dataItem.Type == typeof(string))
            {
                dataItem.Size = 255;
            }

            BindData();
        }

        /// <summary>
        /// Copies one item into its row's controls. For a string type, the length box and its
        /// validator are enabled only when Use Max is unchecked. For any other type, all length
        /// controls are cleared and disabled.
        /// </summary>
        protected void grdWorkflowVariables_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            var item = (WorkflowVariableDataItem)e.Row.DataItem;

            var txtVariableCaption = e.Row.FindControl<TextBox>("txtVariableCaption");
            var txtVariableAlias = e.Row.FindControl<TextBox>("txtVariableAlias");
            var txtVariableSourceExpression = e.Row.FindControl<TextBox>("txtVariableSource");
            var txtStringLength = e.Row.FindControl<RadNumericTextBox>("txtStringLength");
            var btnOpenExpressionEditor = e.Row.FindControl<Button>("btnEdit");
            var btnDelete = e.Row.FindControl<ImageButton>("btnDelete");
            var chkIsVariableVisible = e.Row.FindControl<CheckBox>("chkIsVariableVisible");
            var chkUseMaxLength = e.Row.FindControl<CheckBox>("chkUseMaxLength");
            var ddlVariableType = e.Row.FindControl<DropDownList>("ddlVaiableTypes");
			var cvStringSizeRequired = e.Row.FindControl<CustomValidator>("StringSizeRequired");

			cvStringSizeRequired.ErrorMessage = "\"" + item.Name + "\": Set a Length or select Use Max. Length.";

            txtVariableCaption.Text = item.Name;
            txtVariableAlias.Text = item.Alias;
            txtVariableSourceExpression.Text = item.SourceValue;

            ddlVariableType.TrySetSelectedValue(VariableTypeToString(item));
            // The selection made at bind time is stored as an attribute. The client URL modifier
            // reads it as initialValue when it rewrites the wizard URL.
            ddlVariableType.Attributes.Add("initialValue", ddlVariableType.SelectedValue);

            if (item.Type == typeof(string))
            {
                chkUseMaxLength.Enabled = true;
                txtStringLength.Text = item.Size.HasValue ? item.Size.Value.ToString() : string.Empty;
                chkUseMaxLength.Checked = item.UsingMax;
                txtStringLength.Enabled = cvStringSizeRequired.Enabled = !chkUseMaxLength.Checked;

			}
            else
            {
                txtStringLength.Text = string.Empty;
                txtStringLength.Enabled = false;
                chkUseMaxLength.Checked = false;
                chkUseMaxLength.Enabled = false;
                cvStringSizeRequired.Enabled = false;
            }

            chkIsVariableVisible.Checked = item.IsVisible;

            // Both buttons carry the row index, so handlers can reach the matching list item.
            btnDelete.CommandArgument = e.Row.RowIndex.ToString();
            btnOpenExpressionEditor.CommandArgument = e.Row.RowIndex.ToString();
            // The edit button opens the expression wizard as a modal dialog built from this row's
            // options.
            btnOpenExpressionEditor.OnClientClick = System.Web.UI.ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(CreateExpressionOptions(e.Row));
        }

        protected void grdWorkflowVariables_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteVariable")
            {
                EnsureDataSource(false);
                // The command argument is the row index set during RowDataBound.
                WorkflowVariables.RemoveAt(Convert.ToInt32(e.CommandArgument));

                // Deleting the last variable leaves one new empty item, so the list is never empty
                // after a delete.
                if (WorkflowVariables.Count == 0)
                {
                    WorkflowVariables.Add(NewWorkflowVariableDataItem(false));
                }

                BindData();
            }
        }

        /// <summary>
        /// A row is added only when the page is valid and the "Unique" validation group also
        /// passes.
        /// </summary>
        protected void lnkAddNewVariable_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            Page.Validate("Unique");

            if (Page.IsValid)
            {
                var item = NewWorkflowVariableDataItem(false);

                // The item is appended before syncing. The copy loop covers only the existing grid
                // rows, and the rebind then produces the new last row.
                WorkflowVariables.Add(item);
                EnsureDataSource();

                // Focus moves to the caption box of the newly bound last row.
                grdWorkflowVariables.Rows[grdWorkflowVariables.Rows.Count - 1].FindControl<TextBox>("txtVariableCaption").Focus();
            }
        }

        internal override void EnsureDataSource()
        {
            EnsureDataSource(true);
        }

        /// <summary>
        /// Copies each grid row's inputs into the list item at the same index, then rebinds when
        /// dataBound is true. Handlers that change the list themselves pass false and bind
        /// afterwards. The list must hold at least as many items as the grid has rows.
        /// </summary>
        internal void EnsureDataSource(bool dataBound)
        {
            var rows = grdWorkflowVariables.Rows;

            for (int i = 0; i < rows.Count; i++)
            {
				var row = rows[i];
                var txtVariableCaption = row.FindControl<TextBox>("txtVariableCaption");
                var txtVariableAlias = row.FindControl<TextBox>("txtVariableAlias");
                var txtVariableSourceExpression = row.FindControl<TextBox>("txtVariableSource");
                var chkIsVariableVisible = row.FindControl<CheckBox>("chkIsVariableVisible");
                var chkUseMaxLength = row.FindControl<CheckBox>("chkUseMaxLength");
                var ddlVariabletypes = row.FindControl<DropDownList>("ddlVaiableTypes");
                var txtStringLength = row.FindControl<RadNumericTextBox>("txtStringLength");

                var item = WorkflowVariables[i];

                item.Name = txtVariableCaption.Text;
                item.Alias = txtVariableAlias.Text;
                item.SourceValue = txtVariableSourceExpression.Text;
                item.Type = TypeNameToType(ddlVariabletypes.SelectedValue);
                item.IsVisible = chkIsVariableVisible.Checked;
                item.Size = (int?)txtStringLength.Value;
                // Size and UsingMax are both read as posted; RowDataBound decides which of them
                // governs the row.
                item.UsingMax = chkUseMaxLength.Checked;
            }

            if (dataBound)
            {
                BindData();
            }
        }

        /// <summary>
        /// Builds the wizard options for one row. The expected CLR type is sent only when the row
        /// has a concrete type other than object, with nullability removed first.
        /// </summary>
        protected override WorkflowExpressionWizardOptions CreateExpressionOptions(GridViewRow row)
        {
            var txtVariableSourceExpression = row.FindControl<TextBox>("txtVariableSource");
            var ddlVariabletypes = row.FindControl<DropDownList>("ddlVaiableTypes");
            var item = (WorkflowVariableDataItem)row.DataItem;

            var options = new WorkflowExpressionWizardOptions(this, this.Workflow, null);

            options.CancelPostBack = true;
            options.PageTitle = "Workflow Variable Source Expression";
            options.WizardTitle = "Workflow Variable Source Expression";
            options.ExpressionFormat = SqExpressionFormat.String;
            options.Url = "~/Web/UI/WorkflowVariableSourceWizard.aspx";
            options.Object = txtVariableSourceExpression.Text;

            options.Width = Unit.Pixel(500);
            options.Height = Unit.Pixel(500);

            if (item.Type != null && item.Type != typeof(object))
            {
                options.ExpressionClrType = item.Type.GetNonNullableType().FullName;
            }
            else
            {
                options.ExpressionClrType = string.Empty;
            }

            options.ValidateOnClose = true;
            options.ValidateEmptyExpression = true;

            // The wizard returns either an empty string, which clears the source box, or
            // "expression|type|flag". The type is written into the drop-down only when the flag is
            // "true". Returning false stops the postback.
            options.ClientCallback = @"
function(val)
{
	if (val != undefined) 
	{
		if (val == """")
		{
			" + txtVariableSourceExpression.ClientID + @".value = """";
		}
		else
		{
			var array = val.split(""|"");
			var expr = array[0];
			var type = array[1];
			var setVariableType = array[2];

			" + txtVariableSourceExpression.ClientID + @".value = expr;

			if (setVariableType == ""true"")
				" + ddlVariabletypes.ClientID + @".value = type;
		} 
	}

	return false;
}
";

            // Before the dialog opens, this replaces the exprClrType value bound at render time
            // with the drop-down's current selection. It also appends the current source text as
            // exprValue and copies that text into the options' object field.
            options.ClientUrlModifier = @"function(url) {var cmb = " + ddlVariabletypes.ClientID + @"; var txt = " + txtVariableSourceExpression.ClientID + @"; var initialValue = cmb.initialValue;var currentValue = cmb.options[cmb.selectedIndex].value;url = url.replace(""exprClrType="" + encodeURI(initialValue) + ""&"",""exprClrType="" + encodeURI(currentValue) + ""&"");url += '&exprValue=' + encodeURI(txt.value);document.getElementById(""" + options.ClientObjectControl + @""").value = document.getElementById(""" + txtVariableSourceExpression.ClientID + @""").value; return url; }";

            return options;
        }

        /// <summary>
        /// Binding raises RowDataBound for each item, which refills every row from the list.
        /// </summary>
        protected override void BindData()
        {
            grdWorkflowVariables.DataSource = WorkflowVariables;
            grdWorkflowVariables.DataBind();
        }

        /// <summary>
        /// Toggling Use Max clears the size. Unchecking it on a string row restores the default of
        /// 255.
        /// </summary>
        protected void OnChkUseMaxLengthCheckedChanged(object sender, EventArgs e)
        {
            EnsureDataSource(false);

            CheckBox chkUseMaxLength = (CheckBox)sender;

            var container = (GridViewRow)chkUseMaxLength.NamingContainer;
            var item = WorkflowVariables[container.RowIndex];

            item.Size = null;

            var stringSizeCustomValidator = container.FindControl<CustomValidator>("StringSizeRequired");

            if (item.Type == typeof(string) && !chkUseMaxLength.Checked)
            {
                item.Size = 255;
            }

            BindData();
        }
    }
}
