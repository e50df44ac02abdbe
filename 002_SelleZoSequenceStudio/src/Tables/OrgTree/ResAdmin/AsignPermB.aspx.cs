/*
 * Lets a user set the permission one group holds on one workflow, then return to OrgRes.aspx. The
 * group, workflow and starting values come from the query string, and the labels come from a
 * global text table. On Continue, the chosen access level, public flag and cascade mode become a
 * Permission, which the engine's authorization service adds or deletes. Page_Load must call
 * GetStrings before PrintStrings and before registering the client script, because both read the
 * titles array that GetStrings fills. Failures while saving are shown on the page instead of
 * redirecting.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    //מסך הרשאות
    public class AsignPermB : ObsGroupSecuredPage
    {
        /// <summary>
        /// Resolves the group from GID, falling back to 0, and loads it before base.OnPreInit runs,
        /// so the base page's pre-init already sees this.group.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            this.orgId = Util.NVL(Request.QueryString["GID"], 0);
            this.group = ObsService.GetGroupById(this.orgId);
            base.OnPreInit(e);
        }

        #region properties
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm frmPerm;
        protected System.Web.UI.HtmlControls.HtmlTableCell TitleTd;
        protected System.Web.UI.HtmlControls.HtmlTableCell ItemTd;
        protected System.Web.UI.HtmlControls.HtmlTableCell NameTd;
        protected System.Web.UI.HtmlControls.HtmlTableCell PermissionTd;
        protected System.Web.UI.WebControls.DropDownList Perm;
        protected System.Web.UI.HtmlControls.HtmlTableCell PublicTd;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkSub;
        protected System.Web.UI.HtmlControls.HtmlTableCell CascodeTd;
        protected System.Web.UI.WebControls.DropDownList Cascade;
        protected System.Web.UI.HtmlControls.HtmlInputHidden Update;
        protected System.Web.UI.WebControls.Button ContinueBtn;
        protected System.Web.UI.HtmlControls.HtmlInputButton CancelBtn;

        Guid workflowId;
        int orgId;
        string workflowName;
        bool isPublic;
        string publicM;
        protected System.Web.UI.HtmlControls.HtmlTableCell CascadeTd;
        string[] titles;
        string[] buttons;
        string printOut;
        string cascadeM;
        int permCode;
        string key;
        bool entireOrg;
        int cascadeType;

        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The string "0" is not a GUID, so it is mapped to Guid.Empty directly; any other WFID
            // goes through Util.NVL with Guid.Empty as the fallback.
            if (Request.QueryString["WFID"] == "0")
            {
                workflowId = Guid.Empty;
            }
            else
            {
                workflowId = Util.NVL(Request.QueryString["WFID"], Guid.Empty);
            }

            orgId = Util.NVL(Request.QueryString["GID"], 0);
            workflowName = Request.QueryString["Resource"];

            GetStrings();
            PrintStrings();

            // Initial values come from the query string only on the first request; on postback the
            // controls keep what the user chose.
            if (!Page.IsPostBack)
            {
                publicM = Request.QueryString["PUblicM"];
                if (publicM == "True")
                {
                    chkSub.Checked = true;
                }

                // PermCode is used directly as a list index, so PermCode=2 selects the third item;
                // ContinueBtn_Click casts that index back to ActivityPermissionAccess, so the list
                // order must follow that enum.
                permCode = Util.NVL(Request.QueryString["PermCode"], 0);
                Perm.SelectedIndex = permCode;
            }
            if (!CurrentUser.CurrentUserInfo.Ltr)
            {
                body.Attributes["dir"] = "rtl";
            }

            // Publishes titles[5] as the client-side global variable message, inserted between
            // single quotes exactly as returned; the buttons below are wired to the client
            // functions ConfirmUpdate and Cancel_onclick.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Update", "<script type='text/javascript'> var message='" + titles[5] + "';</script>");
            ContinueBtn.Attributes["onclick"] = "ConfirmUpdate()";
            CancelBtn.Attributes["onclick"] = "Cancel_onclick()";
        }

        /// <summary>
        /// The arrays hold text ids for AdministrationService.GetGlobalPageTexts; PrintStrings and
        /// Page_Load then use the same array entries as display text, relying on that call to fill
        /// them in place.
        /// </summary>
        public void GetStrings()
        {
            titles = new string[] { "51", "536", "52", "541", "8301", "200500" };
            buttons = new string[] { "23", "12" };

            AdministrationService.GetGlobalPageTexts(titles, buttons, null, GlobalizationInfo.Current.UICulture.Name, "AsignPermB.aspx");
        }

        /// <summary>
        /// Writes the loaded texts into the table cells and sets the cascade drop-down, reading the
        /// mode from CascadeM on the first request and from the posted selection afterwards.
        /// </summary>
        public void PrintStrings()
        {
            printOut = titles[0];
            TitleTd.InnerHtml = printOut;

            printOut = titles[1];
            ItemTd.InnerHtml = printOut;

            // The workflow name comes straight from the query string, so it is HTML-encoded before
            // being written as inner HTML.
            NameTd.InnerHtml = Server.HtmlEncode(workflowName);

            PermissionTd.InnerHtml = RsFieldLabels.PermissionAssignmentForWorkflow;

            printOut = titles[3];
            PublicTd.InnerHtml = printOut;
            printOut = titles[4];
            CascadeTd.InnerHtml = printOut;

            if (!Page.IsPostBack)
            {
                cascadeM = Request.QueryString["CascadeM"];
            }
            else
            {
                // This re-selects the posted item only when the list values are these same
                // strings; any other value, including null, falls to index 3.
                cascadeM = Cascade.SelectedValue;
            }

            // Mapping: No_Cascade→0, Upper_Groups→1, LowerGroups→2, anything else→3; for example,
            // a missing CascadeM selects index 3. The index is later cast to CascadeType, so the
            // list order must match it.
            if (cascadeM == "No_Cascade")
            {
                Cascade.SelectedIndex = 0;
            }
            else if (cascadeM == "Upper_Groups")
            {
                Cascade.SelectedIndex = 1;
            }
            else if (cascadeM == "LowerGroups")
            {
                Cascade.SelectedIndex = 2;
            }
            else
            {
                Cascade.SelectedIndex = 3;
            }

            CancelBtn.Value = RsButtons.Cancel;
            ContinueBtn.Text = RsButtons.Continue;
        }

        protected void ContinueBtn_Click(object sender, EventArgs e)
        {
            // When this page is open as a top-level window rather than inside a frame, the client
            // script sends the browser to Main.aspx.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "script", "<script type='text/javascript'> if(window.parent.location == window.location){ window.navigate('Main.aspx')}  </SCRIPT>");
            // Only the exact hidden value "1" sets entireOrg. These fields must be set before
            // WriteToDataBase, which reads them from the instance rather than from parameters.
            this.entireOrg = Update.Value == "1";
            this.isPublic = chkSub.Checked;
            this.cascadeType = Cascade.SelectedIndex;

            try
            {
                // The selected list index is cast straight to ActivityPermissionAccess; on success
                // the user returns to OrgRes.aspx with the caller's Key.
                WriteToDataBase(workflowId, orgId, (ActivityPermissionAccess)Perm.SelectedIndex);
                key = Request.QueryString["Key"];
                Response.Redirect("OrgRes.aspx?Key=" + key);
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the Permission from the arguments plus the entireOrg, cascadeType and isPublic
        /// fields, so any other caller must set those fields first.
        /// </summary>
        public void WriteToDataBase(Guid workflowId, int orgId, ActivityPermissionAccess permissionAccess)
        {
            Permission permission = new Permission(workflowId, 0, orgId, permissionAccess, Guid.Empty, ProcessRole.None, this.entireOrg, (CascadeType)this.cascadeType, this.isPublic);

            this.AddPerm(permission);
        }

        /// <summary>
        /// An access level of None removes the existing workflow permission rather than storing a
        /// None grant; every other level is added through IAuthorizationService.
        /// </summary>
        public void AddPerm(Permission permission)
        {
            var authorizationService = ((IServiceProviderEx)this.Engine).GetService<IAuthorizationService>();

            if (permission.PermissionAccess != ActivityPermissionAccess.None)
            {
                authorizationService.AddWorkflowPermission(permission);
            }
            else
            {
                authorizationService.DeleteWorkflowPermission(permission);
            }
        }

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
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
        }

        #endregion
    }
}
