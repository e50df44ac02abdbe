/*
 * Edits a list of simulation entries, each an act field and a function, for the condition given by
 * the CondKey request value. On first load the entries are read from a stored procedure into a
 * one-table DataSet kept in view state, with one blank row when none exist, and bound to dgSim. On
 * postbacks the DataSet is restored from view state, so the handlers can change it and rebind. The
 * add and finish buttons first copy the last grid item's text boxes into the last data row, which
 * requires grid items and data rows to line up. Finish saves every row and closes the parent
 * window.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Text;
    using SelleZo.Sequence.Design.Web.UI.Administration;

    /// <summary>
    /// Summary description for SimulationWizardGrid.
    /// </summary>
    public class SimulationWizardGrid : AdministrationSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Each grid item is expected to contain text boxes with the ids txtAct and txtFunc, which
        /// the handlers look up by id.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid dgSim;
        protected System.Web.UI.WebControls.Button btnAdd;
        protected System.Web.UI.WebControls.Button btnFinish;
        /// <summary>
        /// This DataSet is kept in the page's view state, so each page has its own copy, and
        /// it is rebuilt on each first (non-postback) load.
        /// </summary>
        protected System.Data.DataSet ds;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                ds = new DataSet();
                // The DataSet is put in view state before its table is filled; view state holds
                // the reference until the page saves it, so the rows added below are saved too.
                ViewState["SimData"] = ds;
                ds.Tables.Add("tblSim");
                ds.Tables["tblSim"].Columns.Add("fldID");
                ds.Tables["tblSim"].Columns.Add("fldActField");
                ds.Tables["tblSim"].Columns.Add("fldFunc");

                SqlParameter prmTCondID = new SqlParameter("@fldTCondID", SqlDbType.Int);
                // CondKey comes straight from the request, and the same value is sent again with
                // each row on save.
                prmTCondID.Value = Request["CondKey"];
                SqlDataReader dr = Util.GetDataReader("SPGetConditionsSimulationProp", new System.Data.SqlClient.SqlParameter[]{
															  prmTCondID});
                // With no saved rows, one empty row with id 0 is added, so the grid always shows
                // at least one editable item.
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        DataRow drRow = ds.Tables["tblSim"].NewRow();
                        drRow["fldID"] = dr["fldId"].ToString();
                        drRow["fldActField"] = dr["fldActField"].ToString();
                        drRow["fldFunc"] = dr["fldFunc"].ToString();
                        ds.Tables["tblSim"].Rows.Add(drRow);
                    }
                }
                else
                {
                    DataRow drRow = ds.Tables["tblSim"].NewRow();
                    // An id of 0 marks a row that is not in the database yet: delete skips the
                    // stored procedure for it and the save procedure receives 0.
                    drRow["fldID"] = 0;
                    drRow["fldActField"] = "";
                    drRow["fldFunc"] = "";
                    ds.Tables["tblSim"].Rows.Add(drRow);
                }

                dgSim.DataSource = ds;
                dgSim.DataBind();
                dr.Close();
            }
            else
            {
                // On postback the DataSet comes back from view state, not from the database, so
                // edits made in earlier postbacks carry over until Finish.
                ds = (DataSet)ViewState["SimData"];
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
            this.dgSim.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSim_ItemCommand);
            this.dgSim.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSim_DeleteCommand);
        }
        #endregion

        /// <summary>
        /// Copies the last item's text into the last data row before adding a new blank row,
        /// because rebinding replaces the grid items and typed text not copied into ds is lost;
        /// only the last item is read.
        /// </summary>
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            TextBox txtAct = (TextBox)dgSim.Items[dgSim.Items.Count - 1].FindControl("txtAct");
            TextBox txtFunc = (TextBox)dgSim.Items[dgSim.Items.Count - 1].FindControl("txtFunc");

            ds.Tables["tblSim"].Rows[ds.Tables["tblSim"].Rows.Count - 1]["fldActField"] = txtAct.Text;
            ds.Tables["tblSim"].Rows[ds.Tables["tblSim"].Rows.Count - 1]["fldFunc"] = txtFunc.Text;

            DataRow drRow = ds.Tables["tblSim"].NewRow();
            drRow["fldID"] = 0;
            drRow["fldActField"] = "";
            drRow["fldFunc"] = "";
            ds.Tables["tblSim"].Rows.Add(drRow);
            dgSim.DataSource = ds;
            dgSim.DataBind();
        }

        /// <summary>
        /// A row with a real id is deleted in the database at once, before Finish; the DataRow is
        /// then marked deleted and the grid rebound. ItemIndex serves as the row index, so grid
        /// items must match data rows one to one.
        /// </summary>
        private void dgSim_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            if ("0" != ds.Tables[0].Rows[e.Item.ItemIndex]["fldId"].ToString())
            {
                SqlParameter prmId = new SqlParameter("@fldID", SqlDbType.Int);
                prmId.Value = ds.Tables[0].Rows[e.Item.ItemIndex]["fldId"].ToString();
                Util.GetDataNonQuery("SPDeleteConditionsSimulationProp", new System.Data.SqlClient.SqlParameter[] {
															prmId });
            }
            ds.Tables[0].Rows[e.Item.ItemIndex].Delete();
            dgSim.DataSource = ds;
            dgSim.DataBind();
        }

        /// <summary>
        /// The Insert command adds a row with id 0 from that item's text boxes; other command names
        /// are ignored here, and Delete is handled by the DeleteCommand handler.
        /// </summary>
        private void dgSim_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "Insert")
            {
                TextBox txtAct = (TextBox)e.Item.FindControl("txtAct");
                TextBox txtFunc = (TextBox)e.Item.FindControl("txtFunc");

                DataRow drRow = ds.Tables["tblSim"].NewRow();
                drRow["fldID"] = 0;
                drRow["fldActField"] = txtAct.Text;
                drRow["fldFunc"] = txtFunc.Text;
                ds.Tables["tblSim"].Rows.Add(drRow);
                dgSim.DataSource = ds;
                dgSim.DataBind();
            }
        }

        protected void btnFinish_Click(object sender, System.EventArgs e)
        {
            TextBox txtAct = (TextBox)dgSim.Items[dgSim.Items.Count - 1].FindControl("txtAct");
            TextBox txtFunc = (TextBox)dgSim.Items[dgSim.Items.Count - 1].FindControl("txtFunc");

            ds.Tables["tblSim"].Rows[ds.Tables["tblSim"].Rows.Count - 1]["fldActField"] = txtAct.Text;
            ds.Tables["tblSim"].Rows[ds.Tables["tblSim"].Rows.Count - 1]["fldFunc"] = txtFunc.Text;


            // The four parameter objects are created once and reused for every row, with only
            // their values reset on each pass.
            SqlParameter prmId = new SqlParameter("@fldId", SqlDbType.Int);
            SqlParameter prmActField = new SqlParameter("@fldActField", SqlDbType.NVarChar, 500);
            SqlParameter prmFunc = new SqlParameter("@fldFunc", SqlDbType.NVarChar, 500);
            SqlParameter prmTCondID = new SqlParameter("@fldTCondID", SqlDbType.Int);

            // Every row, blank ones included, is sent with its id to one add-or-update procedure,
            // so rows added on this page arrive with id 0.
            for (int i = 0; i < ds.Tables["tblSim"].Rows.Count; i++)
            {
                prmId.Value = ds.Tables["tblSim"].Rows[i]["fldId"].ToString();
                prmActField.Value = ds.Tables["tblSim"].Rows[i]["fldActField"].ToString();
                prmFunc.Value = ds.Tables["tblSim"].Rows[i]["fldFunc"].ToString();
                prmTCondID.Value = Request["CondKey"];

                Util.GetDataNonQuery("SPAddUpdateConditionsSimulationProp", new System.Data.SqlClient.SqlParameter[] {
								prmId,
								prmActField,
								prmFunc,
								prmTCondID
							});
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("window.parent.close();\n");
            sb.Append("//-->\n</script>\n");
            // The startup script closes the parent window once the page reloads in the browser; it
            // is registered only after all rows were saved, because an exception ends the handler
            // before this line.
            this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Finish", sb.ToString());
        }
    }
}
