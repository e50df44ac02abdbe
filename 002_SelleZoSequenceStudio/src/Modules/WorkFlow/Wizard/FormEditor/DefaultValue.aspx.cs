/*
 * Dialog page for setting a form field's default value. On first load the stored default is copied
 * into the hidden txt6 and into constValue. For list fields backed by a database command,
 * ComboSourceValue turns the stored value into display text through the field's data source.
 * Page_Load registers client globals (fieldName, Flag, QS, ComboSource, ComboColumn) that the
 * handlers wired in AddAttributes rely on. BtnUpdate_Click parses constValue into the field's
 * DefaultValue, clearing it when empty, and submits the change through a field edit context, then
 * reloads the opener and closes the dialog.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Linq.Expressions;

using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.Controls;
using SelleZo.Sequence.Design.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class DefaultValue : FormFieldPage
    {
        protected HtmlForm Myform;
        protected HtmlTableCell TitleTd;
        protected HtmlTableCell SubTitleTd;
        /// <summary>
        /// Visible text of the value; for list fields it shows the resolved display text rather
        /// than the stored value.
        /// </summary>
        protected HtmlInputText textbox6;
        protected HtmlInputButton DownImg;
        /// <summary>
        /// Hidden copy of the raw stored value, which the client ValueClicked handler fills when a
        /// list entry is picked.
        /// </summary>
        protected HtmlInputHidden txt6;
        protected ListBox listbox6;
        /// <summary>
        /// The value BtnUpdate_Click actually saves; Page_Load resyncs it from textbox6 or txt6 on
        /// every postback.
        /// </summary>
        protected HtmlInputText constValue;
        protected HtmlInputButton AdvancedBtn;
        protected Button BtnUpdate;

        protected void Page_Load(object sender, EventArgs e)
        {
            string strContValue = string.Empty;
            string strComboSource = string.Empty;
            string strComboColumn = string.Empty;


            // The cast throws for fields that are not InputField; listfld stays null for non-list
            // fields and selects the plain-text branch below.
            InputField fld = (InputField)this.FormDesigner.Field;
            ListField listfld = fld as ListField;
            string strFieldName = Util.NVL(Request.QueryString["fieldName"], "");
            // Util.NVL is given 0 as the fallback, so an absent Flag is emitted as 0 in both
            // script blocks.
            int iFlag = Util.NVL(Request.QueryString["Flag"], 0);
            string sQueryString = "Flag=" + iFlag;
            // The field name goes through JavaScriptStringEncode so a quote in it cannot end the
            // string literal; Flag is an int and is written bare.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "jScript",
                "<script type=\"text/javascript\">\n" +
                "<!--\n" +
                "\tvar fieldName = \"" + HttpUtility.JavaScriptStringEncode(strFieldName) + "\";\n" +
                "\tvar Flag = " + iFlag + ";\n" +
                "//-->\n" +
                "</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "QsScript",
             "<script type=\"text/javascript\">\n" +
             "<!--\n" +
             "\tvar QS = \"" + sQueryString + "\";\n" +
             "//-->\n" +
             "</script>\n");

            AddAttributes();
            if (!IsPostBack)
            {
                if (fld.DefaultValue != null)
                {
                    strContValue = fld.DefaultValue.ToString();
                }
                txt6.Value = strContValue;
                constValue.Value = strContValue;
            }
            else
            {
                // On postback strContValue takes textbox6's text only when txt6 is empty or still
                // matches the saved default; otherwise it stays empty. It is only read at the
                // non-list branch below.
                if (txt6.Value == string.Empty || fld.DefaultValue != null)
                {
                    if (txt6.Value == string.Empty || SqExpression.Object(txt6.Value) == fld.DefaultValue)
                    {
                        strContValue = textbox6.Value;
                    }
                }
                constValue.Value = textbox6.Value;
            }
            TitleTd.InnerHtml = "Default Value Setting for Field:" + fld.Name;
            SubTitleTd.InnerHtml = "Default Value of " + fld.Name + ":";


            // SPComboField is handled like a plain field and goes to the else branch. A list field
            // without a DbDataSourceDefinition or CommandText matches neither branch, so DownImg
            // stays visible and ComboSource is emitted empty.
            if (listfld != null && !(listfld is SPComboField))
            {
                DbDataSourceDefinition objDefinition = listfld.DataSource as DbDataSourceDefinition;
                if (objDefinition != null && !string.IsNullOrEmpty(objDefinition.CommandText))
                {
                    if (!IsPostBack)
                    {
                        ComboSourceValue();

                    }
                    else
                    {
                        // For combo fields the raw value in txt6 overrides the textbox6 copy made
                        // above, so the stored value is saved rather than the display text.
                        constValue.Value = txt6.Value;
                    }
                    strComboSource = objDefinition.CommandText;
                    strComboColumn = listfld.DataTextField;
                }
            }
            else
            {
                textbox6.Value = strContValue;
                DownImg.Visible = false;
            }
            // Non-combo fields get empty ComboSource and ComboColumn globals, so the handlers that
            // read them still find defined variables.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "script",
                "<script type=\"text/javascript\">\n" +
                "<!--\n" +
                "\tvar ComboSource = \"" + HttpUtility.JavaScriptStringEncode(strComboSource) + "\";\n" +
                "\tvar ComboColumn = \"" + HttpUtility.JavaScriptStringEncode(strComboColumn) + "\";\n" +
                "//-->\n" +
                "</script>\n");
        }
        /// <summary>
        /// Runs on every request. The listbox and DownImg handlers read the ComboSource and
        /// ComboColumn globals that Page_Load registers, and they address elements by the fixed ids
        /// txt6, textbox6, listbox6 and WrapTable6.
        /// </summary>
        private void AddAttributes()
        {
            BtnUpdate.Attributes.Add("onclick", "BtnUpdate_onclick()");
            listbox6.Attributes.Add("onclick", "selectEmp_ondblclick(id)");
            listbox6.Attributes.Add("ondblclick", "return selectEmp_ondblclick()");
            listbox6.Attributes.Add("onchange", "ValueClicked(this.id,'txt6','textbox6',ComboSource,ComboColumn,0,'WrapTable6')");
            textbox6.Attributes.Add("onkeydown", "captureKey(event.keyCode)");
            textbox6.Attributes["onchange"] = "textbox6_onchange()";
            DownImg.Attributes.Add("onclick", "document.getElementById('WrapTable6').style.display='block';Search(ComboSource,ComboColumn,'textbox6','listbox6',0,'WrapTable6')");
        }

        protected void BtnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // The context is disposed on exit. If Validate throws, SubmitChanges is skipped
                // and the catch shows the message, so the dialog stays open.
                using (IFormFieldEditContext context = FormDesigner.RequestFieldEditContext())
                {
                    InputField fld = (InputField)context.Field;
                    if (constValue.Value == string.Empty)
                    {
                        fld.DefaultValue = null;
                    }
                    else
                    {
                        fld.DefaultValue = SqExpression.Object(constValue.Value);
                    }
                    context.Validate();
                    context.SubmitChanges();
                }
                // Registered only when the submit succeeded. It reloads the opener at its current
                // URL and then closes the dialog.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "update",
                    "<script type=\"text/javascript\">\n" +
                    "<!--\n" +
                    "\ttop.getOpener(window).navigate(top.getOpener(window).document.URLUnencoded);\n" +
                    "\ttop.closeDialog(window);\n" +
                    "//-->\n" +
                    "</script>\n");
            }
            catch (Exception ex)
            {

                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Called only from Page_Load when the field is a list field, so fld is not null there.
        /// Only a default that parses to a constant expression is looked up. For example, a stored
        /// value of 5 with DataValueField "Id" runs the table executor with {Id: 5}, and the
        /// DataTextField of the first row becomes textbox6; with no row, or on any error, the raw
        /// value is shown instead.
        /// </summary>
        public void ComboSourceValue()
        {
            ListField fld = this.FormDesigner.Field as ListField;
            if (fld.DefaultValue != null && fld.DefaultValue.ToString() != "")
            {
                string strContValue = fld.DefaultValue.ToString();

                try
                {
                    if (fld.DefaultValue.Parse<object>(this.FormDesigner.GetExpressionParameters()).Body.NodeType == ExpressionType.Constant)
                    {                        
                        // Data sources that are not table definitions leave txt6 and constValue as
                        // Page_Load set them.
                        DbTableDataSourceDefinition table = fld.DataSource as DbTableDataSourceDefinition;
                        if (table != null)
                        {
                            IDataReader reader = null;
                            var executor = table.GetExecutor() as IDbTableDataSourceExecutor;
                            var dictionary = new Dictionary<string, object>();
                            dictionary.Add(fld.DataValueField, strContValue);

                            try
                            {
                                reader = (IDataReader)executor.Execute(dictionary);
                                if (reader.Read())
                                {
                                    textbox6.Value = reader[fld.DataTextField].ToString();
                                }
                                else
                                {
                                    textbox6.Value = strContValue;
                                }
                            }
                            catch
                            {
                                textbox6.Value = strContValue;
                            }
                            finally
                            {
                                // The reader is closed even when Read or the column lookup throws.
                                if (reader != null)
                                {
                                    reader.Close();
                                }
                            }                           
                            txt6.Value = strContValue;
                            constValue.Value = strContValue;
                        }
                    }
                    else
                    {
                        textbox6.Value = strContValue;
                    }
                }
                catch
                {
                    textbox6.Value = strContValue;
                }
            }
        }
    }
}
