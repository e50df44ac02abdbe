/*
 * Lets an administrator add or remove managers of one org group. OnPreInit resolves the group from
 * the "Key" query string and loads it before the base page's own OnPreInit runs. Page_Load sets
 * text direction, wires client handlers, loads localized texts and emits script variables. On
 * first load it binds the current administrators. A postback from AddEmp reads the hidden text
 * boxes to pick add or remove, calls ObsService.AddUserToGroup, then rebinds the list.
 */
namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    using System;
    using System.Linq;
    using SelleZo.Sequence.Obs;

    public class Managers : BasePages.ObsGroupSecuredPage
    {
        /// <summary>
        /// HTML-encoded copy of the Key query string, written into a client script variable in
        /// Page_Load.
        /// </summary>
        private string OrgKey = null;
        /// <summary>
        /// Both arrays are filled by FillPageTexts; texts[0] feeds the client "choose" variable,
        /// texts[1..3] the header cells and buttons[1] the OK button.
        /// </summary>
        string[] texts; string[] buttons;

        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;
        protected System.Web.UI.HtmlControls.HtmlForm frmAddEmp;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdHeader;
        protected System.Web.UI.HtmlControls.HtmlTableCell lTd;
        protected System.Web.UI.HtmlControls.HtmlTableCell rTd;
        protected System.Web.UI.WebControls.ListBox listbox6;
        protected System.Web.UI.WebControls.ListBox AdminEmp;
        protected System.Web.UI.HtmlControls.HtmlInputButton BtnOK;
        protected System.Web.UI.WebControls.TextBox something;
        protected System.Web.UI.WebControls.TextBox something2;
        protected System.Web.UI.WebControls.TextBox pagen;
        protected System.Web.UI.WebControls.TextBox txtHidden;
        protected System.Web.UI.WebControls.Button AddEmp;

        protected override void OnPreInit(EventArgs e)
        {
            // "a" is the fallback passed to Util.NVL when Key is missing, and CurrentGroupId uses
            // the same fallback.
            string group = Util.NVL(Request.QueryString["Key"], "a");
            int groupId = GetGroupId(group);
            // The group is assigned before base.OnPreInit is called.
            this.group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Sends the browser to Main.aspx when the page is the top window rather than inside a
            // frame.
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "", "<script type='text/javascript'> if(window.parent.location == window.location){window.navigate('" + Application["GlobalVirtualPath"] + "Main.aspx')}</script>");

            OrgKey = Server.HtmlEncode(Request.QueryString["Key"]);

            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                BodyTag.Attributes["dir"] = "ltr";
            }
            else
            {
                BodyTag.Attributes["dir"] = "rtl";
            }
            listbox6.Attributes.Add("onclick", "return selectEmp_onclick('Emp');");
            listbox6.Attributes.Add("ondblclick", "return selectEmp_ondblclick('Emp');");
            AdminEmp.Attributes.Add("ondblclick", "return selectEmp_ondblclick('Adm');");

            // Must run before the next script block, which reads texts[0].
            FillPageTexts();

            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "declare",
                                                    "<script type=\"text/javascript\">\n" +
                                                    "\tvar choose=\"" + texts[0] + "\";\n" +
                                                    "\tvar OrgKey =\"" + OrgKey + "\";\n" +
                                                    "</script>\n");
            // Binding happens only on first load; after a change, AddEmp_Click calls FillLists
            // itself.
            if (!IsPostBack)
            {
                FillLists();
            }
        }

        /// <summary>
        /// Binds AdminEmp to the group's administrators, showing DisplayName with UserId as the
        /// value. It then registers a startup call to the client Search function for listbox6.
        /// </summary>
        private void FillLists()
        {
            int orgId = CurrentGroupId();
            AdminEmp.DataSource = this.ObsService.GetAdminsInGroup(orgId);
            AdminEmp.DataTextField = "DisplayName";
            AdminEmp.DataValueField = "UserId";
            AdminEmp.DataBind();
            Page.ClientScript.RegisterStartupScript(typeof (System.Web.UI.Page), "script", "<script type='text/javascript'>Search('','','textbox6','listbox6',0,'WrapTable6')</script>");
        }

        private void FillPageTexts()
        {
            // The arrays go in holding text ids, and their entries are read back as display texts
            // afterwards, so the call fills them in place.
            texts = new string[] { "3005101", "630", "638", "639" };
            buttons = new string[] { "2", "6" };
            AdministrationService.GetGlobalPageTexts(texts,
                                                     buttons,
                                                     null,
                                                     Globalization.GlobalizationInfo.Current.UICulture.Name, 
                                                     "Tables/OrgTree/ResAdmin/Managers.aspx");

            tdHeader.InnerHtml = texts[1];
            lTd.InnerHtml = texts[2];
            rTd.InnerHtml = texts[3];

            BtnOK.Value = buttons[1];
        }

        /// <summary>
        /// The employee id comes from something2, and a failed TryParse leaves it 0. The user's
        /// existing role assignment in the group supplies the title id, or 0 when there is none.
        /// Passing true as the fourth argument is the only difference from RemoveManager.
        /// </summary>
        void AddManager()
        {
            int EmpId = 0, orgId = 0, roleTitle = 0;
            int.TryParse(this.something2.Text, out EmpId);
            orgId = CurrentGroupId();

            RoleAssignment ra = ObsService.GetRoleAssignmentsForGroup(orgId).FirstOrDefault(p => p.UserId == EmpId);
            if (ra != null)
            {
                roleTitle = ra.TitleId;
            }
            ObsService.AddUserToGroup(EmpId, orgId, roleTitle, true, false);
        }

        void RemoveManager()
        {
            int EmpId = 0, orgId = 0, roleTitle = 0;
            // An empty selection in AdminEmp parses as 0.
            int.TryParse(AdminEmp.SelectedValue, out EmpId);
            orgId = CurrentGroupId();

            RoleAssignment ra = ObsService.GetRoleAssignmentsForGroup(orgId).FirstOrDefault(p => p.UserId == EmpId);
            if (ra != null)
            {
                roleTitle = ra.TitleId;
            }
            ObsService.AddUserToGroup(EmpId, orgId, roleTitle, false, false);
        }

        protected void AddEmp_Click(object sender, EventArgs e)
        {
            // The hidden value chooses the action: for example "-1" removes the selected
            // administrator, and "3" or any other value of 0 or more adds the employee in
            // something2.
            if (Util.NVL(something.Text, 0) > -1)
            {
                AddManager();
            }
            else
            {
                RemoveManager();
            }
            // Rebinds so AdminEmp shows the change just made.
            FillLists();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.ID = "frmAddEmp";
        }

        /// <summary>
        /// Recomputed from the query string on each call rather than cached.
        /// </summary>
        private int CurrentGroupId()
        {
            return GetGroupId(Util.NVL(Request.QueryString["Key"], "a"));
        }
    }
}
