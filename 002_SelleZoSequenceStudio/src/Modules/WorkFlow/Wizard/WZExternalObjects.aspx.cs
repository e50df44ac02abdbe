/*
 * Lists a workflow's external objects in two grids on the first wizard page: files on top and
 * database objects below, each sorted by name. Page_Load emits the workflowId and application path
 * for client script and binds both grids on the first request only. Row binding fills the labels
 * and wires each Edit button to the client RowClicked function with the object's id. Changing a
 * grid page reloads both grids from storage.
 */
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
	using Util = SelleZo.Sequence.Studio.Util; // the Studio's own helpers
    #region
    using System;
    using System.ComponentModel;
    using System.Data;
    using SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ExternalObjectsManagment;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Deployment;
    using SelleZo.Sequence.Web.Security;
    using System.Linq;
    using System.Data.SqlClient;
    using System.Text;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Tables;
    #endregion

    public class WZExternalObjects : BaseExternalObjectsPage
    {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            WorkflowId = new Guid(Request["workflowId"]);

            StringBuilder javascript = new StringBuilder();
            javascript.Append("<script type='text/javascript'>\n<!--\n\t");
            javascript.AppendFormat("var workflowId = \"{0}\";\n", WorkflowId);
            javascript.AppendFormat("var applicationPath = '{0}'; ", ResolveUrl("~"));
            javascript.Append("//-->\n</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", javascript.ToString());

            // NVL falls back to 0 when PageNum is absent, and LoadGrid ignores a page number of 0.
            int iPageNum = Util.NVL(Request["PageNum"], 0);

            if (!IsPostBack)
            {
                LoadGrid(iPageNum, null);
            }
        }

        private void LoadGrid(int pageNum, GridView grid)
        {
            try
            {
                // On the first load no grid is passed, so both grids start on their first page.
                if (pageNum > 0 && grid != null)
                {
                    grid.PageIndex = pageNum;
                }

                // Both grids are filled from this one query, filtered by type, so paging either
                // grid rebinds both.
                var externalObjects = DeploymentExternalObject.GetDeploymentExternalObjects(this.DefinitionService.DataManager, WorkflowId);

                var table = WizardForm.WizardPages[0].FindControl<System.Web.UI.WebControls.GridView>("dgWZExternalObjectsBellow");
                table.DataSource = externalObjects.Where((eo) => eo.ExternalObjectType == ExternalObjectType.Database).OrderBy((eo) => eo.Name);
                table.DataBind();

                var tableTop = WizardForm.WizardPages[0].FindControl<System.Web.UI.WebControls.GridView>("dgWZExternalObjectsTop");
                tableTop.DataSource = externalObjects.Where((eo) => eo.ExternalObjectType == ExternalObjectType.File).OrderBy((eo) => eo.Name);
                tableTop.DataBind();
            }
            catch (Exception exception)
            {
                // Errors are logged and the grids are left unbound instead of failing the page.
                Util.LogError(exception, "WZExternalObjects.aspx", "LoadGrid()");
            }

            return;
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
        #endregion

        protected void dgWZExternalObjects_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            // DataItem is read before the row type is checked, and the cast also runs for header
            // and footer rows.
            DeploymentExternalObject eo = (DeploymentExternalObject)e.Row.DataItem;

            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                // The row gets the object's id as its ID, and the Edit button passes the same id
                // to RowClicked, whose return value decides whether the postback goes ahead.
                e.Row.ID = eo.Id.ToString();

                System.Web.UI.WebControls.Label lblName = (System.Web.UI.WebControls.Label)e.Row.FindControl("lblName");
                System.Web.UI.WebControls.Label lblPath = (System.Web.UI.WebControls.Label)e.Row.FindControl("lblPath");
                System.Web.UI.WebControls.Label lblDescription = (System.Web.UI.WebControls.Label)e.Row.FindControl("lblDescription");
                System.Web.UI.WebControls.Button editButton = (System.Web.UI.WebControls.Button)e.Row.FindControl("EditButton");

                // Only file objects have a path, so database rows leave the path label empty.
                if (eo.ExternalObjectType == ExternalObjectType.File)
                {
                    lblPath.Text = AntiXss.HtmlEncode(eo.Path);
                    lblPath.ToolTip = eo.Path;
                }

                // Label text is HTML-encoded, while the tooltip gets the raw value.
                lblName.Text = AntiXss.HtmlEncode(eo.Name);
                lblName.ToolTip = eo.Name;

                lblDescription.Text = AntiXss.HtmlEncode(eo.Description);

                editButton.OnClientClick = string.Format("return RowClicked('{0}');", eo.Id);
            }
        }

        protected void dgWZExternalObjects_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            ((GridView)sender).PageIndex = e.NewPageIndex;
            // The sender grid's page index is set here and again in LoadGrid, which then rebinds
            // both grids.
            LoadGrid(e.NewPageIndex, (GridView)sender);
        }
    }
}
