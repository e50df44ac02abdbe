/*
 * Lets an administrator either add employees to a group with a role (Mode=ADD) or change one
 * employee's role in it (Mode=UPDATE). On first load FillPageTexts chooses the mode, fetches
 * localized texts by id, fills the role drop-down and either shows the selected employee or starts
 * a client-side employee search. Client scripts collect the chosen ids into the pagen box.
 * OK_Click writes each choice through ObsService.AddUserToGroup, keeping manager status, then
 * redirects to AssignRoles.aspx with the same Key. Group, user and role list are fetched lazily
 * and cached in fields for the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Globalization;


namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class EmpRolePerGroup : ObsGroupSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlTableCell HeaderCell;
        protected System.Web.UI.HtmlControls.HtmlTableCell employeeName;
        protected System.Web.UI.HtmlControls.HtmlGenericControl updateEmp;
        protected System.Web.UI.HtmlControls.HtmlInputText employee;
        protected System.Web.UI.HtmlControls.HtmlInputText textbox6;
        protected System.Web.UI.HtmlControls.HtmlInputButton Browse6;
        protected System.Web.UI.WebControls.ListBox listbox6;
        protected System.Web.UI.HtmlControls.HtmlTableCell role;
        protected System.Web.UI.WebControls.DropDownList empTitle;
        protected System.Web.UI.WebControls.ListBox AdminEmp;
        protected System.Web.UI.WebControls.Button OK;
        protected System.Web.UI.HtmlControls.HtmlInputButton Back;
        protected System.Web.UI.WebControls.TextBox pagen;

        /// <summary>
        /// Text and button id arrays passed to GetGlobalPageTexts; FillTexts then reads the same
        /// entries as display text.
        /// </summary>
        private string[] texts;
        private string[] buttons;
        private string[] message;
        private User user;
        private RoleAssignmentCollection roleAssignments;
        private IEnumerable<OrganizationRole> titles;

        protected override void OnPreInit(EventArgs e)
        {
            // Loads the group from the OrgId query value before the base PreInit runs.
            int groupId = Util.NVL(Request.QueryString["OrgId"], 0);
            group= ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }


        protected void Page_Load(object sender, System.EventArgs e)
        {
            #region Attach client-side scripts

            // Wires the employee list boxes to client handlers for selecting and removing
            // employees.
            listbox6.Attributes.Add("onclick", "return selectEmp_onclick();");
            listbox6.Attributes.Add("ondblclick", "SelectEmp_ondblclick()");
            AdminEmp.Attributes.Add("ondblclick", "RemoveEmp_ondblclick()");

            //Register Java-Script varialbles
            Page.ClientScript.RegisterStartupScript(typeof(Page), "declare",
            "<script type=\"text/javascript\">\n" +
            "	var OrgID =\"" + Server.HtmlEncode(Request.QueryString["OrgID"]) + "\";\n" +
            "	var ltr=\"" + CurrentUser.CurrentUserInfo.Ltr.ToString() + "\";\n" +
            "</script>\n");

            #endregion


            #region Fill page layout

            // Text direction and page texts are set only on the first request.
            if (!IsPostBack)
            {
                if (CurrentUser.CurrentUserInfo.Ltr)
                {
                    BodyTag.Attributes["dir"] = "ltr";
                }
                else
                {
                    BodyTag.Attributes["dir"] = "rtl";
                }

                FillPageTexts();
            }

            string key = Request.QueryString["Key"];
            // The group key is exposed to client script as orgKey on every request.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "script2",
                "<script type=\"text/javascript\">\n" +
                "	var orgKey =\"" + Server.HtmlEncode(key) + "\";\n" +
                "</script>\n");
            #endregion

            // Runs on every request, postbacks included.
            RegisterJSVariables();
        }


        #region FillPageLayout Methods

        private void FillPageTexts()
        {
            string queryString = string.Empty;
            string cultureInfo = string.Empty;

            // A missing Mode value throws at mode.Equals; a value other than UPDATE or ADD leaves
            // the texts and lists unfilled.
            string mode = Request.QueryString["Mode"];


            if (mode.Equals("UPDATE", StringComparison.InvariantCultureIgnoreCase))//Edit
            {
                // Update mode works on one known employee, so the search box, browse button and
                // both lists are hidden.
                GetPageText("543", "2");
                listbox6.Visible = false;
                AdminEmp.Visible = false;
                textbox6.Visible = false;
                Browse6.Visible = false;
                FillEmployeeName();
            }
            else if (mode.Equals("ADD", StringComparison.InvariantCultureIgnoreCase))//Create
            {
                // Add mode hides the single-employee field and fills the list from the client-side
                // search.
                GetPageText("542", "1");
                updateEmp.Visible = false;
                message = new string[1];
                message[0] = "536";
                AdministrationService.GetGlobalPageTexts(null, null, message, GlobalizationInfo.Current.UICulture.Name, "Tables/CompanyParam.aspx");
                FillListEmployees();
            }
        }


        //Fill the texts in the page
        void GetPageText(string titleTextNum, string buttonTextNum)
        {
            // Slot 0 of each array takes the mode-specific id; the other slots use fixed ids.
            texts = new string[3];
            buttons = new string[2];
            texts[0] = titleTextNum;
            texts[1] = "787";
            texts[2] = "172";
            buttons[0] = buttonTextNum;
            buttons[1] = "3";
            AdministrationService.GetGlobalPageTexts(texts, buttons, null, GlobalizationInfo.Current.UICulture.Name, "Tables/CompanyParam.aspx");
            FillTexts();
        }


        void FillTexts()
        {
            // InnerText encodes its value, and OrgName is also HTML-encoded before that.
            HeaderCell.InnerText = texts[0] + Server.HtmlEncode(Request.QueryString["OrgName"]);
            employeeName.InnerText = texts[1];
            role.InnerText = texts[2];
            OK.Text = buttons[0];
            Back.Value = buttons[1];

            // Roles are listed by title with RoleId as the value. A blank item with value "0" goes
            // first, so "no role" maps to role id 0 in OK_Click.
            var orgRole = ObsService.GetOrganizationRoles().OrderBy(or => or.RoleTitle);
            empTitle.DataTextField = "RoleTitle";
            empTitle.DataValueField = "RoleId";
            empTitle.DataSource = orgRole;
            empTitle.DataBind();
            ListItem li = new ListItem(string.Empty, "0");
            empTitle.Items.Insert(0, li);
        }


        void FillListEmployees()
        {
            // The startup script runs the client Search with an empty term to fill listbox6.
            ClientScript.RegisterStartupScript(typeof(Page), "script",
                "<script type=\"text/javascript\">\n" +
                "	Search('','','textbox6','listbox6',0,'WrapTable6')\n" +
                "</script>\n");
        }


        void FillEmployeeName()
        {
            User selectedUser = SelectedUser;
            employee.Value = selectedUser.DisplayName;

            // Only the first role assignment of the user in this group is used. No assignment or a
            // TitleId of 0 selects the blank "0" item.
            RoleAssignment roleAssignment = ObsInternalService.GetUserRoleAssignmentsForGroup(CurrentGroup.GroupId, selectedUser.UserId).FirstOrDefault();
            string roleId = "0";

            if (roleAssignment != null && roleAssignment.TitleId != 0)
            {
                roleId = GetTitle(roleAssignment.TitleId).RoleId.ToString();
            }

            empTitle.SelectedValue = roleId;
        }

        #endregion



        //Handles adding users to the group and updating a user's role
        void OK_Click(object sender, System.EventArgs e)
        {
            // pagen holds semicolon-separated user ids; "12;15;" is trimmed to "12;15" and split
            // into "12" and "15". An empty box gives a single empty id that fails to parse and is
            // skipped.
            string[] id_arr = pagen.Text.Trim(';').Split(';');

            int orgId = 0;
            int roleId = 0;
            
            int.TryParse(Request.QueryString["OrgID"], out orgId);
            // The blank role item parses to 0, which is passed as the role id.
            int.TryParse(empTitle.SelectedValue, out roleId);
            IObsService2 obsService2 = GetService<IObsService2>();

            // The mode is compared case-insensitively after trimming; any value other than ADD
            // takes the update branch.
            if (Request.QueryString["Mode"].Trim().ToUpper() == "ADD")//Add User
            {
                foreach (string id in id_arr)
                {
                    int userId = 0;
                    if (int.TryParse(id, out userId))
                    {
                        bool isManager = obsService2.IsUserGroupManager(userId);
                        // Each parsed id is added with the chosen role while keeping its manager
                        // status; ids that do not parse are skipped.
                        ObsService.AddUserToGroup(userId, orgId, roleId, isManager, false);
                    }
                }
            }
            else //Update User
            {
                bool isManager = obsService2.IsUserGroupManager(SelectedUser.UserId);
                ObsService.AddUserToGroup(SelectedUser.UserId, orgId, roleId, isManager, false);
            }
            // Returns to the role list of the same group key.
            Response.Redirect("AssignRoles.aspx?Key=" + Request.QueryString["Key"]);
        }



        private string BuildXmlString(string xmlRootName, string[] arrayID)
        {
            StringBuilder strBld = new StringBuilder();
            strBld.AppendFormat("<{0}>", xmlRootName);
            for (int ctr = 0; ctr < arrayID.Length - 1; ctr++)
            {
                strBld.AppendFormat("<id>{0}</id>", arrayID[ctr]);
            }
            strBld.AppendFormat("</{0}>", xmlRootName);
            return strBld.ToString();
        }


        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            OK.Click += new System.EventHandler(this.OK_Click);

        }
        #endregion

        #region RegisterClientVariables
        /// <summary>
        /// Response.Write during Page_Load puts this block ahead of the page markup. It defines the
        /// empty-role and empty-employee messages for client-side validation.
        /// </summary>
        protected void RegisterJSVariables()
        {
            StringBuilder script = new StringBuilder();
            
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");                      //Start of block
            script.AppendFormat("var roleEmpty = \"{0}\";\n\t", RsAlerts.RoleEmpty);
            script.AppendFormat("var employeeEmpty = \"{0}\";\n", RsAlerts.EmployeeEmpty);
            script.Append("//-->\n</script>\n");                                              //End of block

            Response.Write(script.ToString());
        }
        #endregion

        /// <summary>
        /// Reads the same OrgID query value as OnPreInit, and queries only when the group field is
        /// still null.
        /// </summary>
        private Group CurrentGroup
        {
            get
            {
                if (group == null)
                {
                    int groupId = Util.NVL(Request.QueryString["OrgID"], 0);
                    group = ObsService.GetGroupById(groupId);
                }
                
                return group;
            }
        }

        /// <summary>
        /// The user is loaded from the EmpID query value once and cached for the rest of the
        /// request.
        /// </summary>
        private User SelectedUser
        {
            get
            {
                if (user == null)
                {
                    int userId = Util.NVL(Request.QueryString["EmpID"], 0);
                    user = ObsService.GetUserByUserId(userId);
                }

                return user;
            }
        }

        private RoleAssignmentCollection RoleAssignments
        {
            get
            {
                if (roleAssignments == null)
                {
                    roleAssignments = CurrentGroup.RoleAssignments;
                }
                return roleAssignments;
            }
        }

        /// <summary>
        /// The role list is fetched on first use and then reused by every GetTitle call.
        /// </summary>
        private IEnumerable<OrganizationRole> Titles
        {
            get
            {
                if (titles == null)
                {
                    titles = ObsService.GetOrganizationRoles();
                }
                return titles;
            }
        }

        private OrganizationRole GetTitle(int titleId)
        {
            // Matches on the RoleId of a role built from titleId. FirstOrDefault returns null when
            // no role matches.
            OrganizationRole tempTitle = new OrganizationRole(titleId, "", "", "", false);
            return Titles.FirstOrDefault(title => (title.RoleId == tempTitle.RoleId));
        }
    }
}
