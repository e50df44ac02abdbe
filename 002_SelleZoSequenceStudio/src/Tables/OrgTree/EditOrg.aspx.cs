/*
 * Shows one organization group's details and lets the user edit its name, department flag, mailbox
 * and calendar. On the first request, GetOrganizationDetails finds the org number (from the query
 * string or a cookie) and reads the id, level and name through a stored procedure. FillLables then
 * takes the field captions for that level and the UI culture from tblOrgLevels, FillCalendars
 * loads the calendar list, and FillData copies the inherited group's values into the form. These
 * values are put in ViewState and read back on postbacks. btnUpdate_Click writes the edits through
 * ObsService.UpdateGroup and emits script that refreshes the tree frame at the parent node and
 * shows a result alert.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Studio;
using System.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	/// <summary>
	///		Summary description for EditOrg.
	/// </summary>
    public class EditOrg : OrgUpdateBase
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl body;
		
		protected string  Edit;
		protected int OrgLevel;

		protected string OrgParent;

		protected HtmlForm EditOrgform;
		protected System.Web.UI.WebControls.Label lblTitle;

		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;

		protected System.Web.UI.WebControls.Label lblAddress;
		protected System.Web.UI.WebControls.TextBox txtAddress;

		protected System.Web.UI.WebControls.Label lblPhone;
		protected System.Web.UI.WebControls.TextBox txtPhone;

		protected System.Web.UI.WebControls.Label lblPriority;
		protected System.Web.UI.WebControls.TextBox txtPriority;

		protected System.Web.UI.WebControls.Label lblCode;
		protected System.Web.UI.WebControls.TextBox txtCode;

		protected System.Web.UI.WebControls.Label lblDate;
		protected System.Web.UI.WebControls.TextBox txtDate;

        protected Label lblOrganizationUnit;
        protected CheckBox chkOrganizationUnit;

		protected System.Web.UI.WebControls.Label lblMailbox;
		protected System.Web.UI.WebControls.TextBox txtMailbox;

		protected System.Web.UI.WebControls.Label lblCalendar;
		protected System.Web.UI.WebControls.DropDownList cmbCalendar;

		protected System.Web.UI.WebControls.Button btnUpdate;
		protected HtmlInputReset btnReset;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			ValidateSession();

			if(CurrentUser.CurrentUserInfo.Ltr)
			{
				body.Attributes["dir"] = "ltr";
			}
			else
			{
				body.Attributes["dir"] = "rtl";
			}

			// "1" picks the edit title in FillLables, and "0" makes EnableDisableControls disable
			// editing. Any other value, including none, leaves the controls enabled.
			Edit = Request.QueryString["Edit"];

			// The client-side btnUpdate_onclick can cancel the postback by returning false.
			btnUpdate.Attributes["onclick"] = "return btnUpdate_onclick()";
            
			if(!IsPostBack)
			{
                // Must run first, because FillLables needs OrgTitle and OrgLevel, and the
                // ViewState values restored below are stored here.
                GetOrganizationDetails();
                
                FillLables();
                
                FillCalendars();

                FillData();

				EnableDisableControls();
            }
			else
			{
				// These casts expect the values stored by GetOrganizationDetails and FillData on
				// the first request.
				OrgNumber = (string)ViewState["OrgNumber"];
				OrgChild = (string)ViewState["OrgChild"];
				OrgId = (int)ViewState["OrgId"];
                OrgLevel = (int)ViewState["OrgLevel"];
				OrgParent = (string)ViewState["OrgParent"];
                if (ViewState["Title"] != null)
				{
					OrgTitle = ViewState["Title"].ToString();
				}
				else
				{
					OrgTitle = string.Empty;
				}
			}
			// Written straight into the response ahead of the page markup, so client script can
			// use orgId and OrgNum. OrgId is emitted as a bare number, while OrgNumber is
			// JavaScript-encoded and quoted.
			StringBuilder scriptString = new StringBuilder();
			scriptString.Append("<script type=\"text/javascript\">\n<!--\n\t");
			scriptString.AppendFormat("var orgId = {0};\n\t", OrgId);
			scriptString.AppendFormat("var OrgNum = '{0}';\n", HttpUtility.JavaScriptStringEncode(OrgNumber));
			scriptString.Append("//-->\n</script>\n");
			Response.Write(scriptString.ToString());

			AddJSGetMsg();
		}

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }


        protected void GetOrganizationDetails()
        {
            SqlDataReader myReader = null;

            string sp = "spOrg_GetOrganizationDetails";
            
            try
            {
                // A non-empty OrgNum in the query string takes priority over the OrgCookie cookie.
                // A missing cookie throws, which the catch logs, and then nothing is stored in
                // ViewState.
                if (Request.QueryString["OrgNum"] != null && Request.QueryString["OrgNum"] != String.Empty)
                {
                    OrgNumber = Request.QueryString["OrgNum"];
                }
                else
                {
                    OrgNumber = Request.Cookies["OrgCookie"].Value;
                }
                OrgChild = Request.Cookies["OrgChild"].Value;

                SqlParameter param = new SqlParameter("@orgNumber", SqlDbType.NVarChar, 50);
                param.Value = OrgNumber;

                myReader = Util.GetDataReader(sp, new[] { param });

                // If no row comes back, OrgId, OrgLevel and OrgTitle keep their earlier values,
                // but they are still stored below.
                if (myReader.Read())
                {
                    OrgId = Util.NVL(myReader["fldId"], 0);
                    OrgLevel = Util.NVL(myReader["fldLevel"], 0);
                    OrgTitle = Util.NVL(myReader["fldName"], String.Empty);
                }

                ViewState["OrgId"] = OrgId;
                ViewState["OrgNumber"] = OrgNumber;
                ViewState["OrgChild"] = OrgChild;
                ViewState["Title"] = OrgTitle;
                ViewState["OrgLevel"] = OrgLevel;
            }
            catch (Exception exception)
            {
                Util.LogError(exception, "Tables/OrgTree/EditOrg.aspx", "GetOrganizationDetails");
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
            }
        }    

        protected void FillLables()
        {
            SqlDataReader myReader = null;

            string sql = "select * from tblOrgLevels where fldLevel = @Level and fldCulture=@Culture";
            
            try
            {
                if (this.@Edit == "1")
                {
                    this.lblTitle.Text = string.Format("{0}&nbsp;&nbsp;{1}", Util.GetSystemText(3005107), Server.HtmlEncode(OrgTitle));
                }
                else
                {
                    this.lblTitle.Text = string.Format("{0}&nbsp;&nbsp;{1}", Util.GetSystemText(6005172), Server.HtmlEncode(OrgTitle));
                }
                this.lblName.Text = Util.GetSystemText(140);
                this.lblOrganizationUnit.Text = Util.GetSystemText(2019);
                this.lblCalendar.Text = Util.GetSystemText(3005024);
                this.lblMailbox.Text = Util.GetSystemText(3005025);

                this.btnUpdate.Text = Util.GetSystemButton(2);
                this.btnReset.Value = Util.GetSystemButton(8);

                string message = Util.GetMsg(517);
                string message1 = Util.GetMsg(527);
                // Exposes two message texts to client script as the globals msg and msg1.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "", "<script type='text/javascript' > var msg='" + message + "'; var msg1='" + message1 + "'; </script>");

                SqlParameter param = new SqlParameter("@Level", SqlDbType.Int);
                param.Value = this.OrgLevel;
                SqlParameter param1 = new SqlParameter("@Culture", SqlDbType.NVarChar, 10);
                param1.Value = Globalization.GlobalizationInfo.Current.UICulture.Name;

                // Captions depend on the group's level and the current UI culture. If no row
                // matches, those labels keep the text they already had.
                myReader = Util.GetDataReader(sql, CommandType.Text, new[] { param, param1 });

                if (myReader.Read())
                {
                    string label2_str = Util.NVL(myReader["fldTitleDesc1"], string.Empty);
                    string label3_str = Util.NVL(myReader["fldTitleDesc2"], string.Empty);
                    string label4_str = Util.NVL(myReader["fldTitleDesc3"], string.Empty);
                    string label5_str = Util.NVL(myReader["fldTitleDesc4"], string.Empty);
                    string label6_str = Util.NVL(myReader["fldTitleDesc5"], string.Empty);

                    this.lblAddress.Text = label2_str;
                    this.lblPhone.Text = label3_str;
                    this.lblPriority.Text = label4_str;
                    this.lblCode.Text = label5_str;
                    this.lblDate.Text = label6_str;
                }
            }
            catch (Exception exception)
            {
                Util.LogError(exception, "Tables/OrgTree/EditOrg.aspx", "FillLables");
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
            }
        }
        
        /// <summary>
        /// The reader is bound straight to the dropdown and closed in finally, after DataBind has
        /// read it through.
        /// </summary>
        protected void FillCalendars()
        {
            string sql = "SELECT\tfldGuid, fldName\nFROM\ttblCalendars ORDER BY fldName";

            SqlDataReader reader = null;

            try
            {
                reader = Util.GetDataReader(sql);
                this.cmbCalendar.DataSource = reader;
                this.cmbCalendar.DataBind();
            }
            catch (Exception exception)
            {
                Util.LogError(exception, "Tables/OrgTree/AddOrg.aspx", "FillCalendars");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        protected void EnableDisableControls()
        {
            // Only "0" disables editing. The update and reset buttons are hidden rather than
            // disabled.
            bool enable = Edit != "0";
            this.txtName.Enabled = enable;
            this.txtAddress.Enabled = enable;
            this.txtPhone.Enabled = enable;
            this.txtPriority.Enabled = enable;
            this.txtCode.Enabled = enable;
            this.txtDate.Enabled = enable;
            this.chkOrganizationUnit.Enabled = enable;
            this.txtMailbox.Enabled = enable;
            this.btnUpdate.Visible = enable;
            this.btnReset.Visible = enable;
            this.cmbCalendar.Enabled = enable;
        }

        /// <summary>
        /// Address, phone, priority, code and date are always blanked, because the group object
        /// supplies no values for them.
        /// </summary>
        protected void FillData()
        {
            try
            {
                var parent = group.MemberOf.FirstOrDefault();
                this.txtName.Text = group.DisplayName;
                this.txtAddress.Text = "";
                this.txtPhone.Text = "";
                this.txtPriority.Text = "";
                this.txtCode.Text = "";
                this.txtDate.Text = "";
                this.chkOrganizationUnit.Checked = group.IsDepartment;
                this.txtMailbox.Text = group.Email;
                // The calendar list must already be filled by FillCalendars. A CalendarId that is
                // not in the list makes the setter throw, and the catch logs it.
                this.cmbCalendar.SelectedValue = group.CalendarId.ToString();

                // The parent key is "a" followed by the first parent's id: parent 12 gives "a12",
                // and no parent gives just "a". It is kept in ViewState for the tree refresh after
                // an update.
                this.OrgParent = "a" + (parent == null ? null : (object)parent.GroupId);
                this.ViewState["OrgParent"] = this.OrgParent;
            }
            catch (Exception exception)
            {
                Util.LogError(exception, "Tables/OrgTree/EditOrg.aspx", "FillData");
            }
        }

        /// <summary>
        /// Writes back only the name, department flag, mailbox and calendar. An empty or malformed
        /// calendar value makes new Guid throw, which lands in the general catch.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            var scriptString = new StringBuilder();
            scriptString.Append("<script type=\"text/javascript\">\n<!--\n\t");

            try
            {
                this.group.DisplayName = this.txtName.Text;
                this.group.IsDepartment = this.chkOrganizationUnit.Checked;
                group.Email = this.txtMailbox.Text;
                group.CalendarId = new Guid(this.cmbCalendar.SelectedValue);
                this.ObsService.UpdateGroup(this.group);

                // Reloads the tree frame's action page at the parent node so the renamed group
                // appears, then alerts success.
                scriptString.Append("window.parent.frames[\"FLeft\"].IFrameTree.IFDocAction.navigate(\"TreeAction.aspx?Key=" + this.OrgParent + "\");\n\t");
                scriptString.Append("alert(GetMsg(531));\n");
            }
            catch (SqlException ex)
            {
                // A SQL error whose message contains "UNIQUE" gets its own alert and is not
                // logged. Any other SQL error gets the general failure alert and is logged.
                if (ex.Message.IndexOf("UNIQUE") != -1)
                {
                    scriptString.Append("alert(GetMsg(526));\n");
                }
                else
                {
                    scriptString.Append("alert(GetMsg(532));\n");
                    Util.LogError(ex, "Tables/OrgTree/EditOrg.aspx", "btnUpdate_Click");
                }
            }
            catch (Exception ex)
            {
                ((WorkflowEngineTrace)DiagnosticUtility.Designtime).TraceErrorData(ex);
                scriptString.Append("alert(GetMsg(532));\n");
                Util.LogError(ex, "Tables/OrgTree/EditOrg.aspx", "btnUpdate_Click");
            }

            scriptString.Append("//-->\n</script>");
            // Registered under one key, so only one script block is emitted per postback, whatever
            // the outcome.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "UpdateMessage",scriptString.ToString());
        }

        protected override void InitializePermissionViolationMessage()
        {
            // Uses OrgTitle, which comes from ViewState on postbacks, so it names the department
            // as it was stored on the first request.
            this.PermissionViolationMessage = String.Format("You don't have sufficient permissions to edit the '{0}' department.", this.OrgTitle);
        }
    }

}
