/*
 * Deletes the tree node named by the OrgCookie cookie as soon as the page loads, then points the
 * tree frame at the parent from ParentCookie so it redraws. If the key has the form org-employee
 * and that employee exists in tblEmployees, SPDelEmpInOrg removes the employee from the
 * department. Any other key is treated as a group and deleted through ObsService. OnPreInit
 * resolves the group from the same cookie before the base pre-init runs.
 */
using System;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    public class DelOrg : ObsGroupSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlTableCell header;

        private object con;
        private string orgParent;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string orgNumber = Request.Cookies["OrgCookie"].Value;
            orgParent = Request.Cookies["ParentCookie"].Value;

            if (GetKeyType(orgNumber))
            {
                DeleteEmp(orgNumber);
            }
            else
            {
                DeleteOrg(orgNumber);
            }

            header.InnerText = Util.GetSystemText(60, GlobalizationInfo.Current.UICulture.Name);
            ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "", "<script type='text/javascript'>window.parent.frames['FLeft'].IFrameTree.IFDocAction.navigate('TreeAction.aspx?Key=" + System.Web.HttpUtility.JavaScriptStringEncode(orgParent) + "')</script>");
        }

        /// <summary>
        /// Returns true only when the key has a dash after its first character, the part after the
        /// dash parses as an integer, and spCountRecords finds rows in tblEmployees with that
        /// fldEmployeeID. Example: "12-345" checks employee 345, while "12" or "12-x" returns false
        /// and the key is deleted as a group. The condition is built from the parsed integer, not
        /// the raw text.
        /// </summary>
        private bool GetKeyType(string treeKey)
        {
            con = Util.GetADOConnStr();
            int iKeyIslemiz = treeKey.IndexOf("-");
            if (iKeyIslemiz > 0)
            {
                string strEmpID = treeKey.Substring(iKeyIslemiz + 1);
                int empId;
                if (!int.TryParse(strEmpID, out empId))
                {
                    return false;
                }
                System.Data.SqlClient.SqlParameter[] prm = new System.Data.SqlClient.SqlParameter[2];
                prm[0] = new System.Data.SqlClient.SqlParameter("@Tbl", System.Data.DbType.String);
                prm[0].Value = "tblEmployees";
                prm[1] = new System.Data.SqlClient.SqlParameter("@Cond", System.Data.DbType.String);
                prm[1].Value = "fldEmployeeID = " + empId;
                return Util.NVL(Util.GetDataScalar("spCountRecords", prm), 0) != 0;
            }
            return false;
        }

        private void DeleteEmp(string orgNumber)
        {
            // Only reached when GetKeyType found a dash, so iLoc is positive: "12-345" gives EmpId
            // 345 and OrgId 12.
            int iLoc = orgNumber.IndexOf("-");
            int EmpId = Util.NVL(orgNumber.Substring(iLoc + 1), 0);
            int OrgId = Util.NVL(orgNumber.Substring(0, iLoc), 0);

            System.Data.SqlClient.SqlParameter[] prm = new System.Data.SqlClient.SqlParameter[2];

            prm[0] = new System.Data.SqlClient.SqlParameter("@EmpID", System.Data.DbType.Int32);
            prm[0].Value = EmpId;
            prm[1] = new System.Data.SqlClient.SqlParameter("@OrgID", System.Data.DbType.Int32);
            prm[1].Value = OrgId;
            Util.GetDataNonQuery("SPDelEmpInOrg", prm);
        }

        private void DeleteOrg(string orgNumber)
        {
            // Failures are logged and not rethrown, so Page_Load still goes on to refresh the
            // tree.
            try
            {
                int groupId = GetGroupId(orgNumber);
                ObsService.DeleteGroup(groupId, false);
            }
            catch (Exception exc)
            {
                Util.LogError(exc, "DelOrg", "DeleteOrg");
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
