/*
 * Lets a permitted user set a new password for one employee from inside a dialog. The employee is
 * named by the Id or EmpId request value, which EmployeeId caches in view state for both the
 * permission check and the update handler. On first render the page fills localized captions and
 * writes two alert texts as client variables. On update it loads the user through the OBS service,
 * sets the password and closes the dialog.
 */
using System;
using System.Text;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class ChangePassword : EmployeeSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager;
        protected System.Web.UI.WebControls.Label PasswordLabel;
        protected System.Web.UI.WebControls.TextBox PasswordTextBox;
        protected System.Web.UI.WebControls.Label ConfirmPasswordLabel;
        protected System.Web.UI.WebControls.TextBox ConfirmPasswordTextBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button btnUpdate;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button btnCancel;

        public override string QueryPath
        {
            get { return "sys:Employees/Employees"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Text direction is applied on every render, postbacks included; right-to-left also
            // adds the rtl CSS class.
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                BodyTag.Attributes["dir"] = "ltr";
            }
            else
            {
                BodyTag.Attributes["dir"] = "rtl";
                BodyTag.Attributes["class"] = "rtl";
            }

            // Captions and client variables are produced only on the first request; the labels
            // keep their text through view state afterwards.
            if (!IsPostBack)
            {
                PasswordLabel.Text = RsFieldLabels.Password;
                ConfirmPasswordLabel.Text = RsFieldLabels.ConfirmPassword;
                btnUpdate.Text = RsButtons.Update;
                btnCancel.Text = RsButtons.Cancel;
                AddJSVariables();
            }
        }

        /// <summary>
        /// Falls back from Id to EmpId when Id is empty and stores the number so postbacks no
        /// longer need the request value. For example, no Id and EmpId=42 stores 42, and later
        /// reads parse "42" back. int.Parse throws when neither value is present or numeric.
        /// </summary>
        private int EmployeeId
        {
            get
            {
                int empId = 0;
                if (ViewState["EmpId"] == null)
                {
                    var inputEmpId = Request["Id"];
                    if (string.IsNullOrEmpty(inputEmpId))
                    {
                        inputEmpId = Request["EmpId"];
                    }
                    ViewState["EmpId"] = empId = int.Parse(inputEmpId);
                }
                else
                {
                    empId = int.Parse(ViewState["EmpId"].ToString());
                }

                return empId;
            }
        }

        protected void AddJSVariables()
        {
            StringBuilder sb = new StringBuilder();
            // Writes an inline script straight into the response that defines two global variables
            // holding the localized alert texts.
            sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var bothFieldsEmpty = '{0}';\n\t", RsAlerts.BothFieldsEmpty);
            sb.AppendFormat("var passwordsDoNotMatch = '{0}';\n", RsAlerts.PasswordsDoNotMatch);
            sb.Append("//-->\n</script>\n");
            Response.Write(sb.ToString());
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                var empId = EmployeeId;

                var user = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(empId);
                user.SetPassword(this.PasswordTextBox.Text);

                // The dialog closes in the browser only after this postback renders; if the lookup
                // or SetPassword throws, the error is logged and the dialog stays open.
                ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "SaveEmployeePassword", "top.closeDialog(window);", true);
            }
            catch (Exception ex)
            {
                Tables.Util.LogError(ex, "ChangePassword", "btnUpdate_Click");
            }
        }

        protected override TablePermissionAccess GetAccessPermission()
        {
            // Starts as None, so a page that is neither a system nor a user table gets no access.
            var tablePermission = TablePermissionAccess.None;

            // Read before the table check, so a missing employee id throws here whatever the table
            // kind.
            var empId = EmployeeId;
            if(IsSystemTable || IsUserTable)
            {
                // Administrators get write, and developers get it only on user tables. A group
                // manager of this employee in the OBS hierarchy also gets write, and everyone else
                // gets their stored table permission.
                if (CurrentUser.IsAdministrator || (IsUserTable && CurrentUser.IsDeveloper))
                {
                    tablePermission = TablePermissionAccess.Write;
                }
                else if (ObsInternalService.IsGroupManagerOfUserInObsHierarchy(CurrentUser.UserId, empId))
                {
                    tablePermission = TablePermissionAccess.Write;
                }
                else
                {
                    tablePermission = AuthorizationService.GetTablePermission(CurrentUser.UserId, TableId);
                }
            }
            return tablePermission;
        }
    }
}
