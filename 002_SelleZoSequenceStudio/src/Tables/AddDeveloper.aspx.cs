/*
 * Marks an active employee as a developer. The user picks the employee in the cmbDeveloper combo
 * box, whose dsDevelopers source is bound to the ViewActiveEmployees query. The page runs inside
 * the TableAddPage master, which raises AddButtonClick when its own Add button posts back.
 * Page_Load subscribes btnAdd_Click to that event, which then calls ObsService.SetDeveloper and
 * redirects to the data view. OnDataContextManagerCreating supplies a context manager whose query
 * providers eagerly load every association of each query's element type. Failures are reported
 * back to the browser as an alert script.
 */
using System;
using System.Web.SessionState;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using System.ComponentModel;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AddDeveloper : BasePages.TableAddBasePage
    {
        public new TableAddPage Master
        {
            get { return (TableAddPage)base.Master; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The labels are set only on the first request; on postbacks they keep their text
            // through view state.
            if (!this.IsPostBack)
                this.GetPageData();

            // This runs on every request, postbacks included, because a registered startup script
            // is emitted only for the response it was registered in.
            this.RegisterJSVariables();
            // Event subscriptions are not kept between requests, so this must run on every
            // request. Page_Load runs before postback events are raised, so the handler is
            // attached by the time the master relays the Add click.
            this.Master.AddButtonClick += new EventHandler<EventArgs>(this.btnAdd_Click);
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {
        }

        private void GetPageData()
        {
            lblTableName.Text = $"{Resources.RsFieldLabels.AddRecordTo}: {Resources.RsTableNames.Developers}";
            lblDeveloper.Text = Resources.RsFieldLabels.Developer;
        }

        protected void RegisterJSVariables()
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("\n<script type=\"text/javascript\">\n<!--\n");
            sbScript.AppendFormat("	var tableId = \"{0}\";\n", this.TableId.ToString());
            sbScript.AppendFormat("	var validationFailed = \"{0}\";\n", Resources.RsAlerts.DeveloperEmpty);
            // QueryPath is JavaScript-encoded so a quote or backslash in it cannot end the string
            // literal early.
            sbScript.AppendFormat("var queryPath = \"{0}\";\n", Web.Security.AntiXss.JavaScriptEncode(this.QueryPath, false));
            sbScript.Append("//-->\n</script>\n");
            // addScriptTags is false because the builder already wraps the code in script tags. A
            // second registration under the same type and "variables" key is ignored.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "variables", sbScript.ToString(), false);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // When nothing is selected, the handler saves nothing, shows no message and leaves
                // the user on the page.
                if (!string.IsNullOrEmpty(cmbDeveloper.SelectedValue))
                {
                    // A SelectedValue that is not an integer makes int.Parse throw a
                    // FormatException, which the generic catch below reports as a failed save.
                    ObsService.SetDeveloper(int.Parse(cmbDeveloper.SelectedValue), true);
                    RedirectDataViewPage();
                }
            }
            catch (LicenseException ex)
            {
                // The exception message is used as a resource key. The resource text is a format
                // string whose {0} receives the lower-cased word for the add operation.
                string format = Resources.RsAlerts.ResourceManager.GetString(ex.Message);
                GenerateErrorMessage(string.Format(format, Resources.RsText.AddOperation.ToLower()));
            }
            catch (Exception ex)
            {
                // A message containing "UNIQUE" in any letter case, such as a unique-constraint
                // violation, is shown as an already-existing record. Any other failure gets the
                // generic save-failed alert.
                if (ex.Message.ToUpper().IndexOf("UNIQUE") != -1)
                    GenerateErrorMessage(Resources.RsAlerts.RecordAlreadyExistsInTable);
                else
                    GenerateErrorMessage(Resources.RsAlerts.FailedSaveDataToTable);
            }
        }

        protected void OnDataContextManagerCreating(object sender, SelleZo.Sequence.Web.UI.DataManagerControlEventArgs e)
        {
            var provider = Engine.GetService<IEntityDataModelService>();
            var baseModel = provider.GetDataModel(this.EntityNamespace);

            e.DataContextManager = new TableDataContextManager(baseModel, this.Engine);
        }

        /// <summary>
        /// For each query in the model's default container, the load options include every
        /// association of that query's element type. Related entities are then loaded together with
        /// the rows the query returns.
        /// </summary>
        private class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            protected override Linq.IEntityProvider CreateQueryProvider(EntityModel model)
            {
                var provider = base.CreateQueryProvider(model);

                var options = provider.LoadOptions;

                foreach (var query in model.DefaultContainer.Queries)
                {
                    foreach (var assciation in query.ElementType.Associations)
                    {
                        options.Include(assciation);
                    }
                }

                return provider;
            }
        }

        /// <summary>
        /// The message is placed inside a double-quoted JavaScript alert call. The "Failed to Add"
        /// key means at most one such alert is registered per response.
        /// </summary>
        private void GenerateErrorMessage(string Message)
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("\n<script type=\"text/javascript\">\n<!--\n");
            sbScript.AppendFormat("	alert(\"{0}\");\n", Message);
            sbScript.Append("//-->\n</script>\n");
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "Failed to Add", sbScript.ToString(), false);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // This is set after base.CreateChildControls so that dsDevelopers already exists when
            // its query name is assigned.
            this.dsDevelopers.QueryName = "ViewActiveEmployees";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            rfvDeveloper.ErrorMessage = Resources.RsAlerts.DeveloperEmpty;
        }
    }
}
