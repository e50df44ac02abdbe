/*
 * Asks the user to confirm deleting the department named by the OrgCookie cookie. OnPreInit loads
 * that group before the base pre-init runs, and Page_Load registers a script that calls the client
 * DeleteConfirm function.
 */
using System;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class AskDelOrg : ObsGroupSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The array is read again after GetGlobalPageTexts, so whatever that call leaves in
            // its first slot is what DeleteConfirm receives, JavaScript-encoded.
            string[] IDs = { "1" };
            AdministrationService.GetGlobalPageTexts(null, null, IDs, GlobalizationInfo.Current.UICulture.Name, "AskDelOrg.aspx");

            ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "", "<script type='text/javascript'> DeleteConfirm('" + System.Web.HttpUtility.JavaScriptStringEncode(IDs[0]) + "'); </script>");
         }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {
        }

        protected override void OnPreInit(EventArgs e)
        {
            int groupId = GetGroupId(Request.Cookies["OrgCookie"].Value);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to delete the '{0}' department.", group.DisplayName);
        }
    }
}
