/*
 * Edits the single regular-expression validation rule of the input field that the form designer
 * currently has open. On first load, the field's existing rules set the System/User radio buttons
 * and the text boxes. The list is then filled from a stored procedure for the chosen rule type.
 * Add saves the text boxes as a validator and shows the user-defined list. Okay replaces the
 * field's rules and its blur script in the form's client code, and Clear removes both. Okay and
 * Clear then register a CloseWin script, whether or not saving succeeded.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    /// <summary>
    /// Summary description for InputValidation.
    /// </summary>
    public class InputValidation : FormPage
    {
        /// <summary>
        /// Server controls declared in the page markup; the radio buttons decide which rule type
        /// the list shows and which type Okay saves.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.ScriptManager sm1;
        protected System.Web.UI.UpdatePanel pan1;
        protected System.Web.UI.WebControls.RadioButton rdSystem;
        protected System.Web.UI.WebControls.RadioButton rdUser;
        protected System.Web.UI.WebControls.ListBox lstValidationName;
        protected System.Web.UI.WebControls.TextBox txtValName;
        protected System.Web.UI.WebControls.TextBox txtValRegex;
        protected System.Web.UI.WebControls.TextBox txtValMsg;
        protected System.Web.UI.WebControls.Button btnAdd;
        protected System.Web.UI.WebControls.Button btnOkay;
        protected System.Web.UI.WebControls.Button btnClear;

        #region Event Handlers
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Runs only on first load, so postbacks keep the user's edits and the list from view
            // state.
            if (!Page.IsPostBack)
            {
                // Must run before SetListUI, because it sets the radio button that SetListUI reads
                // to pick the list.
                System.Collections.Generic.IList<Guid> ids = LoadSelection();
                SetListUI();
                // Setting SelectedValue clears any earlier selection, so with several rules only
                // the last id ends up selected.
                foreach (Guid id in ids)
                {
                    lstValidationName.SelectedValue = id.ToString();
                }
            }

            // The client-side functions decide whether the postback happens: a false result from
            // ValidateAll, or declining the confirm, cancels it.
            btnAdd.Attributes["onclick"] = "return ValidateAll();";
            btnOkay.Attributes["onclick"] = "return ValidateAll();";
            btnClear.Attributes.Add("onclick", "return confirm(ClearMsg)");
        }

        /// <summary>
        /// Rebinds the list from the radio state: the system-defined type when rdSystem is checked,
        /// otherwise the user-defined type.
        /// </summary>
        private void SetListUI()
        {
            if (rdSystem.Checked)
            {
                FillValidatorsList(FormFieldValidationRuleType.SystemDefined);
            }
            else
            {
                FillValidatorsList(FormFieldValidationRuleType.UserDefined);
            }
        }

        /// <summary>
        /// Returns the ids of all the field's rules in order. With several rules, the radio buttons
        /// and text boxes end up showing the last rule. With none, the System radio is checked and
        /// the list is empty.
        /// </summary>
        private System.Collections.Generic.IList<Guid> LoadSelection()
        {
            string id = string.Empty;

            // The cast assumes the designer's field is an InputField; any other field type throws
            // InvalidCastException here.
            InputField inputField = (InputField)this.FormDesigner.Field;
            FormFieldValidationRuleCollection validationRules = inputField.ValidationRules;
            System.Collections.Generic.List<Guid> retVal = new System.Collections.Generic.List<Guid>();

            if (validationRules.Count == 0)
            {
                rdSystem.Checked = true;
                return retVal;
            }

            foreach (FormFieldValidationRule rule in validationRules)
            {
                if (rule.RuleType == FormFieldValidationRuleType.SystemDefined)
                {
                    this.rdSystem.Checked = true;
                }
                else
                {
                    this.rdUser.Checked = true;
                }
                retVal.Add(rule.Id);

                this.txtValName.Text = rule.Name;
                this.txtValMsg.Text = rule.Message;

                // Only regex rules carry a pattern; for other rule types the regex box keeps its
                // earlier text.
                RegularExpressionValidationRule regex = rule as RegularExpressionValidationRule;
                if (regex != null)
                {
                    this.txtValRegex.Text = regex.RegularExpression;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Binds the list straight to the reader for the designer's UI culture and the given type.
        /// Errors are logged and not rethrown, so the page still renders, and the finally block
        /// closes the reader either way.
        /// </summary>
        private void FillValidatorsList(FormFieldValidationRuleType ruleType)
        {
            SqlDataReader dr = null;
            try
            {
                SqlParameter P1 = new SqlParameter("@culture", SqlDbType.NVarChar, 10);
                SqlParameter P2 = new SqlParameter("@type", SqlDbType.TinyInt);
                P1.Value = this.FormDesigner.UICulture.Name;
                P2.Value = ruleType;
                dr = Util.GetDataReader("spDev_GetValidatorsList", new SqlParameter[] { P1, P2 });
                this.lstValidationName.DataSource = dr;
                this.lstValidationName.DataValueField = "fldGuid";
                this.lstValidationName.DataTextField = "fldName";
                this.lstValidationName.DataBind();
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/InputValidation.aspx", "FillValidatorsList()");
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// Sends the text boxes to a stored procedure. Errors are only logged, so the caller
        /// continues as if the save had worked.
        /// </summary>
        private void AddValidator()
        {
            SqlParameter[] P = new SqlParameter[5];
            P[0] = new SqlParameter("@id", System.Data.SqlDbType.UniqueIdentifier);
            P[1] = new SqlParameter("@name", System.Data.SqlDbType.NVarChar, 500);
            P[2] = new SqlParameter("@regex", System.Data.SqlDbType.NVarChar, 500);
            P[3] = new SqlParameter("@message", System.Data.SqlDbType.NVarChar, 4000);
            P[4] = new SqlParameter("@culture", System.Data.SqlDbType.NVarChar, 10);

            try
            {
                // With no list item selected, SelectedValue is empty and a fresh Guid is sent.
                // Selecting an item sends that item's id instead, so the procedure receives an
                // existing validator's id.
                P[0].Value = this.lstValidationName.SelectedValue == string.Empty ? Guid.NewGuid() : new Guid(lstValidationName.SelectedValue);
                P[1].Value = this.txtValName.Text;
                P[2].Value = this.txtValRegex.Text;
                P[3].Value = this.txtValMsg.Text;
                // The culture here comes from GlobalizationInfo.Current, while FillValidatorsList
                // uses the designer's UI culture.
                P[4].Value = GlobalizationInfo.Current.UICulture.Name;

                Util.GetDataNonQuery("spDev_AddValidator", P);
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/InputValidation.aspx", "AddValidator()");
            }
        }

        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            AddValidator();
            // Switches to the user-defined list and rebinds it, so the refreshed list is shown
            // after the add.
            this.rdUser.Checked = true;
            this.rdSystem.Checked = false;
            SetListUI();
        }

        protected void btnOkay_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Disposing the edit context ends the edit; changes to the form are kept only
                // through SubmitChanges below.
                using (IFormEditContext formEditor = this.FormDesigner.RequestEditContext())
                {
                    Form form = formEditor.Form;
                    InputField inpField = (InputField)form.GetField(this.FormDesigner.Field.Id);
                    // Clearing before adding leaves the field with exactly one rule, whatever it
                    // had before.
                    inpField.ValidationRules.Clear();
                    // The rule takes the selected list id, or a new Guid when nothing is selected,
                    // and its type comes from the radio buttons.
                    RegularExpressionValidationRule rule = new RegularExpressionValidationRule() { Id = this.lstValidationName.SelectedValue == string.Empty ? Guid.NewGuid() : new Guid(this.lstValidationName.SelectedValue), Name = this.txtValName.Text, Message = this.txtValMsg.Text, RegularExpression = this.txtValRegex.Text, RuleType = (this.rdSystem.Checked ? FormFieldValidationRuleType.SystemDefined : FormFieldValidationRuleType.UserDefined) };
                    inpField.ValidationRules.Add(rule);
                    // The script starts with two line breaks and must keep this exact text up to
                    // the handler body, because RemoveValidationScript finds it by matching that
                    // text. It registers a blur handler that skips empty values, tests the
                    // pattern, and on failure alerts the message and refocuses the field.
                    sb.Append(@"

<script type=""text/javascript"">
	");
                    sb.AppendFormat("addFormFieldEventHandler(\"{0}\", \"blur\", function(e)", inpField.Name);
                    sb.Append(@"{
		//debugger;
		var value = e.target.value;
		");
                    sb.Append(@"if(value == """") { return; }
		");
                    // The pattern is encoded for a JavaScript string literal. For example, \d+ is
                    // written as "\\d+", so RegExp receives \d+ again.
                    sb.AppendFormat("var rx = new RegExp(\"{0}\");\n\t\t", HttpUtility.JavaScriptStringEncode(this.txtValRegex.Text));
                    sb.Append(@"retval = rx.test(value)?true:false;
		");
                    sb.Append(@"if(!retval)
		{
			");
                    sb.AppendFormat("alert(\"{0}\");\n\t\t\t", JsUtil.StringToJsValueString(this.txtValMsg.Text));
                    sb.Append(@"e.target.focus();
		");
                    sb.Append(@"}
	});
//-->
</script>
");
                    string clientCodeTmp = form.ClientCode.Replace("\r", string.Empty);
                    // The field's earlier validation script is taken out, so only the new rule's script stays.
                    form.ClientCode = RemoveValidationScript(form.ClientCode, inpField.Name) + sb.ToString();
                    // The form is validated before the changes are submitted.
                    formEditor.Validate();
                    formEditor.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/InputValidation.aspx", "btnOkay_Click()");
            }
            finally
            {
                // Runs in finally, so the window closes even when saving failed; the error then
                // appears only in the log.
                Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "CloseWin", @"<script type=""text/javascript"">
<!--
	CloseWin();
//-->
</script>
");
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// Takes out the blur script that the Okay button wrote for the field, with the blank lines before it.
        /// </summary>
        private static string RemoveValidationScript(string clientCode, string fieldName)
        {
            // Matches the exact header that btnOkay_Click writes, with the field name escaped,
            // plus an optional pair of line breaks before it. Singleline lets the lazy .*? span
            // lines and stop at the first //--> and </script> that follow, so later scripts stay
            // intact. \r?\n accepts both line-ending styles, a null code is treated as empty, and
            // a script whose header was edited by hand is not removed.
            return System.Text.RegularExpressions.Regex.Replace(clientCode ?? string.Empty, @"(\r?\n\r?\n)?<script type=""text/javascript"">\s*addFormFieldEventHandler\(""" + System.Text.RegularExpressions.Regex.Escape(fieldName) + @""", ""blur"", function\(e\)\{\s*//debugger;\s*var value = e\.target\.value;.*?//-->\r?\n</script>\r?\n", string.Empty, System.Text.RegularExpressions.RegexOptions.Singleline);
        }

        /// <summary>
        /// A change of rule type empties the text boxes, so values from the other type are not
        /// saved under the wrong one, and then rebinds the list.
        /// </summary>
        protected void rdUser_CheckedChanged(object sender, System.EventArgs e)
        {
            this.txtValMsg.Text = string.Empty;
            this.txtValName.Text = string.Empty;
            this.txtValRegex.Text = string.Empty;
            SetListUI();

        }

        /// <summary>
        /// Removes every rule of the field and its generated blur script in one edit context, then
        /// closes the window as Okay does.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            try
            {
                using (IFormEditContext formEditor = this.FormDesigner.RequestEditContext())
                {
                    InputField inpField = (InputField)formEditor.Form.GetField(this.FormDesigner.Field.Id);
                    inpField.ValidationRules.Clear();
                    formEditor.Form.ClientCode = RemoveValidationScript(formEditor.Form.ClientCode, inpField.Name);
                    formEditor.Validate();
                    formEditor.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/InputValidation.aspx", "btnClear_Click()");
            }
            finally
            {
                Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "CloseWin", @"<script type=""text/javascript"">
<!--
	CloseWin();
//-->
</script>
");
            }
        }

        /// <summary>
        /// Fills the text boxes from the selected validator's stored row; if no row comes back, the
        /// boxes keep their text. An empty selection makes the Guid constructor throw, which is
        /// caught and logged under the name GetValidatorProperties().
        /// </summary>
        protected void lstValidationName_SelectedIndexChanged(object sender, EventArgs e)
        {
            SqlDataReader dr = null;
            try
            {
                SqlParameter P1 = new SqlParameter("@id", System.Data.SqlDbType.UniqueIdentifier);
                P1.Value = new Guid(this.lstValidationName.SelectedValue);
                dr = Util.GetDataReader("spDev_GetValidatorProperties", new SqlParameter[] { P1 });
                if (dr.Read())
                {
                    this.txtValName.Text = dr["fldName"].ToString();
                    this.txtValRegex.Text = dr["fldRegex"].ToString();
                    this.txtValMsg.Text = dr["fldMessage"].ToString();
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/InputValidation.aspx", "GetValidatorProperties()");
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }
    }


}
