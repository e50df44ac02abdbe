/*
 * Header page for the employee editor. Page_Load sets the body text direction from the current
 * user's Ltr flag and writes an add or update caption for the employees table into the label. The
 * caption is chosen by the empID request value. GetUserName reads an employee's first and last
 * name by that same ID.
 */
namespace SelleZo.Sequence.Studio.Tables
{
    using System;
    using System.Configuration.Provider;
    using System.Data;
    using System.Data.SqlClient;
    using SelleZo.Sequence.Studio;
    using SelleZo.Sequence.Studio.BasePages;
    using SelleZo.Sequence.Studio.Resources;
    using SelleZo.Sequence.Web.Security;


    public class ExistEmployee : EmployeeSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lblEmployeeName;

        public override string QueryPath
        {
            get
            {
                return "sys:Employees/Employees";
            }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                body.Attributes["dir"] = "ltr";
            }
            else
            {
                body.Attributes["dir"] = "rtl";
            }

            // 0 = Add
            if (Request["empID"] == "0")
            {
                // Only the exact string "0" picks the add caption; a missing empID or any other
                // value shows the update caption.
                lblEmployeeName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.Employees);
                return;
            }

            // not 0 = Update
            lblEmployeeName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Employees);
        }

        /// <summary>
        /// Returns "first last" for the row matching empID, e.g. "A" and "B" give "A B". No
        /// matching row or any exception gives an empty string, and exceptions are logged under the
        /// Page_Load label.
        /// </summary>
        private string GetUserName()
        {
            string retVal = string.Empty;
            string sqlCombo = "SELECT fldEmpName,fldEmpLastName FROM tblEmployees WHERE fldID = @EmpId";

            SqlDataReader dr = null;
            try
            {
                SqlParameter paramEmpId = new SqlParameter("@EmpId", SqlDbType.Int);
                paramEmpId.Value = Request["empID"];
                dr = Util.GetDataReader(sqlCombo, CommandType.Text, paramEmpId);

                if (dr.Read())
                {
                    retVal = String.Format("{0} {1}", dr["fldEmpName"],dr["fldEmpLastName"]);
                }
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/ExistEmployee.aspx", "Page_Load");
            }
            finally
            {
                // dr stays null when the reader was never obtained, so the check keeps finally
                // from throwing a second exception.
                if (dr != null)
                    dr.Close();
            }
            return retVal;
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
