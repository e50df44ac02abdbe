/*
 * Serves the page that adds a child department under the tree node named by the OrgCookie cookie.
 * On first load GetOrganizationDetails reads that node from VIEWOrgDetails and asks GetNewLevel
 * for the level the child would take. It stores the node number, child cookie, title and level in
 * ViewState, and later postbacks restore them in Page_Load before any handler runs. FillLables
 * then uses that level and the current UI culture to caption the level-specific fields, and
 * FillCalendars fills the calendar list. btnAdd_Click creates the group through ObsService,
 * refreshes the tree frame and reports the outcome in a startup alert.
 */
using System;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class AddOrg : OrgUpdateBase
    {
        /// <summary>
        /// Level the new child gets, as computed by GetNewLevel; 0 means the current level has no
        /// usable next level. It is kept in ViewState because page fields do not survive postbacks.
        /// </summary>
        protected int NewLevel;		
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm AddOrgform;
        protected System.Web.UI.HtmlControls.HtmlTable AddOrgTable;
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
        protected System.Web.UI.WebControls.Label lblOrganizationUnit;
        protected System.Web.UI.WebControls.CheckBox chkOrganizationUnit;
        protected System.Web.UI.WebControls.Label lblMailbox;
        protected System.Web.UI.WebControls.TextBox txtMailbox;
        protected System.Web.UI.WebControls.Label lblInheritPerms;
        protected System.Web.UI.WebControls.CheckBox chkInheritPerms;
        protected System.Web.UI.WebControls.Label lblCalendar;
        protected System.Web.UI.WebControls.DropDownList cmbCalendar;
        protected System.Web.UI.WebControls.Button btnAdd;
        protected System.Web.UI.HtmlControls.HtmlInputReset btnReset;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Page direction follows the current user's setting; the right-to-left branch also
            // sets document.dir from script and right-aligns the form table.
            if (CurrentUser.CurrentUserInfo.Ltr)	
            {
                body.Attributes["dir"] = "ltr";
            }
            else	
            {
                body.Attributes["dir"] = "rtl";
                Response.Write("<script type='text/javascript'> document.dir='rtl'; </script>");
                AddOrgTable.Style.Add("text-align", "right");
            }

            // The client handler's return value decides the click, so a false from Add_onclick
            // stops the postback and btnAdd_Click never runs.
            btnAdd.Attributes["onclick"] = "return Add_onclick()";
            AddJSGetMsg();
            if (! IsPostBack)
            {
                // Order matters: FillLables reads OrgTitle and NewLevel, which
                // GetOrganizationDetails sets.
                GetOrganizationDetails();
                FillLables();
                FillCalendars();
            }
            else
            {
                // Postbacks take their state from ViewState instead of the cookies, so the values
                // saved on first load are the ones btnAdd_Click and the permission message see.
                OrgNumber = ViewState["OrgNumber"].ToString();
                OrgChild = ViewState["OrgChild"].ToString();
                OrgTitle = ViewState["Title"].ToString();
                NewLevel = (int)ViewState["NewLevel"];
            }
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
            System.Data.SqlClient.SqlDataReader dr = null;
            string strSQL = "SELECT * FROM VIEWOrgDetails WHERE fldNumber = @OrgNumber";

            try
            {
                // A missing OrgCookie or OrgChild cookie throws here; the catch below logs it and
                // nothing is saved to ViewState.
                OrgNumber = Request.Cookies["OrgCookie"].Value;
                OrgChild = Request.Cookies["OrgChild"].Value;

                System.Data.SqlClient.SqlParameter prm1 = new System.Data.SqlClient.SqlParameter("@OrgNumber", System.Data.SqlDbType.NVarChar, 50);
                prm1.Value = OrgNumber;

                dr = Util.GetDataReader(strSQL, System.Data.CommandType.Text, prm1);

                // A missing row and a node whose level has no next level (NewLevel 0) both lead to
                // Exit.
                if (dr.Read())
                {
                    int OrgLevel = Util.NVL(dr["fldLevel"], 0);
                    OrgTitle = Util.NVL(dr["fldName"], string.Empty);
                    NewLevel = GetNewLevel(OrgLevel);
                    if (NewLevel == 0)
                    {
                        Exit();
                    }
                }
                else
                {
                    Exit();
                }

                //Save in Viewstate
                ViewState["OrgNumber"] = OrgNumber;
                ViewState["OrgChild"] = OrgChild;
                ViewState["Title"] = OrgTitle;
                ViewState["NewLevel"] = NewLevel;
            }
            catch (Exception exc)
            {
                Util.LogError(exc, "Tables/OrgTree/AddOrg.aspx", "GetOrganizationDetails");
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
        /// Returns the fldLevel of the tblOrgLevels row read right after the row whose fldLevel
        /// equals OrgLevel, in the order the query yields rows. The while loop stops on the match,
        /// and the second Read moves one row further. Example: with rows 10, 20, 30, an OrgLevel of
        /// 20 gives 30, and an OrgLevel of 30 gives 0 because no row follows. An OrgLevel not in
        /// the table exhausts the reader and also gives 0. A following row with level 100000 gives
        /// 0 as well, and any exception is logged and yields 0.
        /// </summary>
        protected  int GetNewLevel(int OrgLevel)
        {
            System.Data.SqlClient.SqlDataReader dr = null;
            string strSQL = "select * from tblOrgLevels";
            int Level = 0;
			
            try
            {
                dr = Util.GetDataReader(strSQL);

                while (dr.Read())
                {
                    if (Util.NVL(dr["fldLevel"], 0) == OrgLevel)
                    {
                        break;
                    }
                }
	
                if (!dr.Read() || Util.NVL(dr["fldLevel"], 0) == 100000)
                {
                    Level = 0;
                }
                else
                {
                    Level = Util.NVL(dr["fldLevel"], 0);
                }
            }
            catch (Exception exc)
            {
                Util.LogError(exc, "Tables/OrgTree/AddOrg.aspx", "GetNewLevel");
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
			
            return Level;
        }

        /// <summary>
        /// Sets the fixed captions from system texts. When tblOrgLevels has a row for NewLevel in
        /// the current UI culture, its fldTitleDesc1 to fldTitleDesc5 become the captions of the
        /// address, phone, priority, code and date fields, in that order. The same five strings are
        /// written to the response as script variables field1 to field5, each JavaScript-encoded so
        /// a quote in a title cannot end the string literal. With no such row, the five captions
        /// keep their markup values and no variables are written.
        /// </summary>
        protected void FillLables()
        {
            System.Data.SqlClient.SqlDataReader dr = null;
            string strSQL = "select * from tblOrgLevels where fldLevel = @Level and fldCulture = @Culture";

            try
            {
                // The title is HTML-encoded because the label renders its text as markup; the
                // non-breaking spaces are intended markup.
                lblTitle.Text = string.Format("{0}&nbsp;&nbsp;{1}", Util.GetSystemText(59), Server.HtmlEncode(OrgTitle));
                lblName.Text = Util.GetSystemText(140);
                lblOrganizationUnit.Text = Util.GetSystemText(2019);
                lblInheritPerms.Text = Util.GetSystemText(200540);
                lblCalendar.Text = Util.GetSystemText(3005024);
                lblMailbox.Text = Util.GetSystemText(3005025);
                btnAdd.Text = Util.GetSystemButton(1);
                btnReset.Value = Util.GetSystemButton(8);

                System.Data.SqlClient.SqlParameter prm1 = new System.Data.SqlClient.SqlParameter("@Level", System.Data.SqlDbType.Int);
                prm1.Value = NewLevel;

                System.Data.SqlClient.SqlParameter prm2 = new System.Data.SqlClient.SqlParameter("@Culture", System.Data.SqlDbType.NVarChar, 10);
                prm2.Value = GlobalizationInfo.Current.UICulture.Name;
                dr = Util.GetDataReader(strSQL, System.Data.CommandType.Text, prm1, prm2);

                if (dr.Read())
                {
                    string title1 = Util.NVL(dr["fldTitleDesc1"], string.Empty);
                    string title2 = Util.NVL(dr["fldTitleDesc2"], string.Empty);
                    string title3 = Util.NVL(dr["fldTitleDesc3"], string.Empty);
                    string title4 = Util.NVL(dr["fldTitleDesc4"], string.Empty);
                    string title5 = Util.NVL(dr["fldTitleDesc5"], string.Empty);

                    lblAddress.Text = title1;
                    lblPhone.Text = title2;
                    lblPriority.Text = title3;
                    lblCode.Text = title4;
                    lblDate.Text = title5;

                    System.Text.StringBuilder javaScript = new System.Text.StringBuilder();

                    javaScript.Append("<script type=\"text/javascript\">\n<!--\n\t");
                    javaScript.AppendFormat("var field1 = '{0}';\n\t", System.Web.HttpUtility.JavaScriptStringEncode(title1));
                    javaScript.AppendFormat("var field2 = '{0}';\n\t", System.Web.HttpUtility.JavaScriptStringEncode(title2));
                    javaScript.AppendFormat("var field3 = '{0}';\n\t", System.Web.HttpUtility.JavaScriptStringEncode(title3));
                    javaScript.AppendFormat("var field4 = '{0}';\n\t", System.Web.HttpUtility.JavaScriptStringEncode(title4));
                    javaScript.AppendFormat("var field5 = '{0}';\n", System.Web.HttpUtility.JavaScriptStringEncode(title5));
                    javaScript.Append("//-->\n</script>\n");

                    Response.Write(javaScript.ToString());
                }
            }
            catch (Exception exc)
            {
                Util.LogError(exc, "Tables/OrgTree/AddOrg.aspx", "FillLables");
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
        /// Binds the calendars, sorted by name, straight from an open reader; DataBind reads it
        /// through before the finally closes it. btnAdd_Click parses the selected value as a Guid,
        /// so the list's values must be fldGuid.
        /// </summary>
        protected void FillCalendars()
        {
            string strSQL = string.Format("SELECT\tfldGuid, fldName\nFROM\ttblCalendars ORDER BY fldName");

            System.Data.SqlClient.SqlDataReader dr = null;
            try
            {
                dr = Util.GetDataReader(strSQL);
                cmbCalendar.DataSource = dr;
                cmbCalendar.DataBind();
            }
            catch (Exception exc)
            {
                Util.LogError(exc, "Tables/OrgTree/AddOrg.aspx", "FillCalendars");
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
        /// Creates the new group under this.group with the entered name and mailbox, the unit and
        /// inherit flags, and the chosen calendar. It then always registers one startup script
        /// under the key AddMessage that alerts the outcome. On success the script also navigates
        /// the tree frame's action frame to TreeAction.aspx for OrgNumber so the tree shows the new
        /// child, and the form is cleared.
        /// </summary>
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            System.Text.StringBuilder javaScript = new System.Text.StringBuilder();

            javaScript.Append("<script type=\"text/javascript\">\n<!--\n\t");
            try
            {
                Group group = ObsService.CreateGroup(
                    txtName.Text,
                    this.group.GroupId,
                    chkOrganizationUnit.Checked,
                    false,
                    txtMailbox.Text,
                    chkInheritPerms.Checked,
                    new Guid(cmbCalendar.SelectedValue));
    
                javaScript.Append("window.parent.frames[\"FLeft\"].IFrameTree.IFDocAction.navigate(\"TreeAction.aspx?Key=" + System.Web.HttpUtility.JavaScriptStringEncode(OrgNumber) + "\");\n\t");
                javaScript.Append("alert(GetMsg(525));\n");
                Clear();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // A SQL error whose message contains "unique" in any letter case is reported with
                // message 526; every other failure, SQL or not, gets message 519.
                if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    javaScript.Append("alert(GetMsg(526));\n");	
                    Util.LogError(ex, "Tables/OrgTree/AddOrg.aspx", "btnAdd_Click");
                }
                else
                {
                    javaScript.Append("alert(GetMsg(519));\n");
                    Util.LogError(ex, "Tables/OrgTree/AddOrg.aspx", "btnAdd_Click");
                }
            }
            catch (Exception exc)
            {
                javaScript.Append("alert(GetMsg(519));\n");
                Util.LogError(exc, "Tables/OrgTree/AddOrg.aspx", "btnAdd_Click");
            }

            javaScript.Append("//-->\n</script>\n");
            ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "AddMessage", javaScript.ToString());
        }

        /// <summary>
        /// Resets the inputs for another entry: the unit checkbox goes back to checked and the
        /// calendar to its first item, while chkInheritPerms keeps its state.
        /// </summary>
        protected void Clear()
        {
            txtName.Text = string.Empty;
            txtAddress.Text = string.Empty;
            txtPhone.Text = string.Empty;
            txtPriority.Text = string.Empty;
            txtCode.Text = string.Empty;
            txtDate.Text = string.Empty;
            chkOrganizationUnit.Checked = true;
            cmbCalendar.SelectedIndex = 0;
            txtMailbox.Text = string.Empty;
        }

        /// <summary>
        /// Builds the message from OrgTitle as loaded by GetOrganizationDetails or restored in
        /// Page_Load.
        /// </summary>
        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to add child departments to the '{0}' department.", OrgTitle);
        }
    }
}
