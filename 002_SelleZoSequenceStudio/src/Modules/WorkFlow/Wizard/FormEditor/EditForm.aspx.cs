/*
 * Builds the design-mode view of a whole form on every request. It emits script with a direction
 * flag and the form's background color, hides one of two border divs by the user's Ltr setting,
 * and concatenates each field's design-mode markup into the form element. Image fields get their
 * template paths rebased for this page's deeper folder. Label fields whose text holds an iframe
 * get an empty frame source filled with the designer's editor URL.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class EditForm : FormPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm FrmAddForm;
        protected HtmlGenericControl BorderDiv;
        protected HtmlGenericControl BorderDivRTL;

        protected void Page_Load(object sender, EventArgs e)
        {
            string direction = (!FormDesigner.UICulture.TextInfo.IsRightToLeft) ? "rtl" : "ltr";
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var dir = '{0}';\n\t", direction);
            // The background assignment sits in a client try/catch, so a missing Body1 element or
            // a bad color value does not stop the rest of the script.
            sb.Append("try\n\t{\n\t\t");
            sb.AppendFormat("document.getElementById(\"Body1\").style.backgroundColor = '{0}';\n\t", FormDesigner.Form.Style.BackgroundColor);
            sb.Append("}\n\tcatch(Err){}\n");
            sb.Append("//-->\n</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "setJS", sb.ToString());

            // Exactly one border div stays visible: BorderDivRTL is hidden for Ltr users and
            // BorderDiv for everyone else.
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                BorderDivRTL.Style.Add("display", "none");
            }

            if (CurrentUser.CurrentUserInfo.Ltr == false)
            {
                BorderDiv.Style.Add("display", "none");
            }

            RetrievingFields();
        }

        private void RetrievingFields()
        {
            StringBuilder sb = new StringBuilder();
            Form form = this.FormDesigner.Form;
            var multiForm = form.IsMultiple;
            var isLtr = !FormDesigner.UICulture.TextInfo.IsRightToLeft;

            foreach (var field in form.Fields)
            {
                string displayField =
                    field.DisplayFieldDesignMode(multiForm, isLtr);

                if (field is ImageField)
                {
                    // Template URLs in image markup climb two folders, and this page sits two
                    // folders deeper, so "(../../Templates" becomes "(../../../../Templates".
                    displayField = displayField.Replace("(../../Templates", "(../../../../Templates");
                }
                else if (field is LabelControlField)
                {
                    var labelControl = field as LabelControlField;
                    // Only label text containing an iframe tag, in any letter case because of
                    // ToLower, is rewritten.
                    if (labelControl.Text.ToLower().IndexOf("<iframe") > -1)
                    {
                        try
                        {
                            // Matches text such as activityId='abc' in the rendered markup; the
                            // prefix and quotes are stripped further down to leave abc.
                            Regex activityRegEx = new Regex("activityId\\=\\'[^\\']+\\'");
                            Match activityMatch =
                                activityRegEx.Match(displayField);

                            Regex formTypeRegEx = new Regex("formType\\=\\'[^\\']+\\'");
                            Match formTypeMatch =
                                formTypeRegEx.Match(displayField);

                            if (activityMatch.Groups.Count > 0 && formTypeMatch.Groups.Count > 0)
                            {
                                string activityId = activityMatch.Result("$0");
                                string formType = formTypeMatch.Result("$0");
                                if ("" != activityId)
                                {
                                    activityId = activityId.Replace("activityId='", "").Replace("'", "");
                                    formType = formType.Replace("formType='", "").Replace("'", "");
                                    // Form types "1" and "2" both get the editor URL placed into
                                    // an empty src=''; any other type leaves the markup as
                                    // rendered.
                                    if ("1" == formType)
                                    {
                                        displayField = displayField.Replace(
                                            "src=''",
                                            "src='" + FormDesigner.GetEditorUrl() + "'");
                                    }
                                    else if ("2" == formType)
                                    {
                                        displayField = displayField.Replace(
                                            "src=''",
                                            "src='"+FormDesigner.GetEditorUrl()+"'");
                                            
                                    }
                                }
                            }
                        }
                        catch
                        {
                            //if fails the sources of the frame
                            //doesn't get updated after the switching into ltr mode
                        }
                    }
                }
                
                sb.Append(displayField);
            }
            // Line breaks are removed from the combined markup before it becomes the form's inner
            // HTML.
            FrmAddForm.InnerHtml = sb.Replace("\r\n", "").ToString();
        }

    }
}
