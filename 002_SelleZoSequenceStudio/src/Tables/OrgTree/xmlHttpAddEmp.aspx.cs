/*
 * Handles an XmlHttp request that adds an employee to the group named by the OrgCookie cookie,
 * writing one localized text as the entire response. OnPreInit resolves the group from the cookie
 * before the base page runs. Page_Load validates the XSRF token, loads the texts, reads the
 * employee, title and admin flag from the query string and calls ObsService.AddUserToGroup.
 */
using SelleZo.Sequence.Studio.BasePages;
using static SelleZo.Sequence.Studio.Util;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Diagnostics;
using System;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class xmlHttpAddEmp : ObsGroupSecuredPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            XsrfProtectionTokenValidator.Validate(Context);

            string[] objTitles = { "2", "4", "800" };
            AdministrationService.GetGlobalPageTexts(null, null, objTitles, SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name, "AddEmpXmlHttp");

            // Drops the first character of the cookie value. A missing cookie throws here, and an
            // empty value throws on Remove.
            string objPath = Request.Cookies["OrgCookie"].Value.Remove(0, 1);
            string EmpId = Request.QueryString["txtEmpSelect"];
            string EmpTitle = Request.QueryString["txtEmpTitle"];

            bool Admin = false;

            // With no employee selected, objTitles[2] is written and nothing is added.
            if (EmpId == string.Empty || EmpId == null)
            {
                Response.Write(objTitles[2]);
                return;
            }

            if (Request.QueryString["txtOrgAdmin"] == "true")
            {
                Admin = true;
            }

            // An empty remainder becomes null, so NVL below falls back to 8.
            objPath = objPath.Length == 0 ? null : objPath;
            try
            {
                bool blnResult = ObsService.AddUserToGroup(Util.NVL(EmpId, 0), Util.NVL(objPath, 8), Util.NVL(EmpTitle, 0), Admin, false);

                // Success writes objTitles[1] and failure writes objTitles[0]; an exception is
                // traced and logged, and no text is written.
                if (blnResult)
                {
                    Response.Write(objTitles[1]);
                }
                else
                {
                    Response.Write(objTitles[0]);
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                // Log error in the Administration DB - Errors table
                Util.LogError(ex, "Tables/OrgTree/xmlHttpAddEmp.aspx", "Page_Load");
            }
        }

        #region Boilerplate

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.InitializeComponent();
            base.OnInit(e);
        }

        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // nothing;
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The group comes from the raw cookie value, including the first character that
            // Page_Load drops.
            int groupId = this.GetGroupId(Request.Cookies["OrgCookie"].Value);

            this.group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void InitializePermissionViolationMessage()
        {
            this.PermissionViolationMessage = string.Format("You don't have sufficient permissions to add employees to the '{0}' department.", this.group.DisplayName);
        }
    }
}
