/*
 * Changes which user holds the developer flag. On the first request, GetPageData reads the user id
 * from the request's Id value, checks that this user is a developer and shows them in
 * cmbDeveloper. The id is kept in view state as OldDeveloperId. When the TableUpdatePage master
 * relays an Update click, btnUpdate_Click clears the flag on the old user and sets it on the newly
 * chosen one, skipping both calls when the choice is unchanged. It then redirects to the data
 * view. The developer list comes from the ViewActiveEmployees query, and the custom context
 * manager eagerly loads each query's associations.
 */
using System;
using System.Web.SessionState;
using System.Text;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateDeveloper : BasePages.TableUpdateBasePage
    {
        /// <summary>
        /// Stored in ViewState so the id loaded on the first request is still known when the update
        /// posts back. If it was never set, for example because GetPageData skipped or failed, the
        /// unboxing cast throws. In btnUpdate_Click that lands in the catch as a failed save.
        /// </summary>
        private int OldDeveloperId
        {
            get { return (int)this.ViewState["OldDeveloperId"]; }
            set { this.ViewState["OldDeveloperId"] = value; }
        }

        new public TableUpdatePage Master
        {
            get { return (TableUpdatePage)base.Master; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ValidateSession();
            if (!IsPostBack)
                GetPageData();

            // An empty client-click script means no client-side code runs before the Update
            // postback.
            Master.UpdateClientClick = string.Empty;
            // The handler is attached again on every request, since subscriptions are not
            // persisted across postbacks.
            Master.UpdateButtonClick += new EventHandler<EventArgs>(btnUpdate_Click);
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();

            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {
        }

        private void GetPageData()
        {
            lblTableName.Text = Resources.RsFieldLabels.UpdateTable + ": " + Resources.RsTableNames.Developers;

            // With Read permission the label and combo box are left unfilled and OldDeveloperId is
            // never stored.
            if (Permission != Security.TablePermissionAccess.Read)
            {
                try
                {
                    lblDeveloper.Text = Resources.RsFieldLabels.Developer;

                    // Request["Id"] looks the key up in the query string, form, cookies and server
                    // variables. A missing or non-numeric value makes int.Parse throw, and the
                    // catch below only logs it.
                    this.OldDeveloperId = int.Parse(Request["Id"]);

                    IUserInfo userInfo = this.ObsService.GetUserByUserId(OldDeveloperId);
                    // A user without the developer flag is rejected. The combo box then stays
                    // empty and the error is only logged.
                    if (!userInfo.IsDeveloper)
                        throw new InvalidOperationException(userInfo.DisplayName + " is not a developer.");

                    // Both value and display text are set so the combo box shows the current
                    // developer before its list is loaded.
                    cmbDeveloper.SelectedValue = userInfo.UserId.ToString();
                    cmbDeveloper.Text = userInfo.DisplayName;
                }
                catch (Exception ex)
                {
                    Util.LogError(ex, "Tables/UpdateDeveloper.aspx", "GetPageData");
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            rfvDeveloper.ErrorMessage = Resources.RsAlerts.DeveloperEmpty;
        }

        private void GenerateErrorMessage(string Message)
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("\n<script type=\"text/javascript\">\n<!--\n");
            sbScript.AppendFormat("	alert(\"{0}\");\n", Message);
            sbScript.Append("//-->\n</script>\n");
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "Failed to Update", sbScript.ToString(), false);
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty selection makes int.Parse throw a FormatException, which is reported as
                // the generic save failure.
                int newDeveloper = int.Parse(this.cmbDeveloper.SelectedValue);

                // Choosing the same user again skips both service calls and goes straight to the
                // redirect. Otherwise the old user's flag is cleared before the new user's is set.
                if (newDeveloper != OldDeveloperId)
                {
                    ObsService.SetDeveloper(OldDeveloperId, false);
                    ObsService.SetDeveloper(newDeveloper, true);
                }

                this.RedirectDataViewPage();
            }
            catch (Exception ex)
            {
                // The match is case-insensitive, so "unique" and "UNIQUE" both lead to the
                // already-exists alert.
                if (ex.Message.IndexOf("UNIQUE", StringComparison.InvariantCultureIgnoreCase) != -1)
                    this.GenerateErrorMessage(Resources.RsAlerts.RecordAlreadyExistsInTable);
                else
                    this.GenerateErrorMessage(Resources.RsAlerts.FailedSaveDataToTable);
            }
        }

        protected void OnDataContextManagerCreating(object sender, SelleZo.Sequence.Web.UI.DataManagerControlEventArgs e)
        {
            var provider = Engine.GetService<IEntityDataModelService>();
            var baseModel = provider.GetDataModel(this.EntityNamespace);

            e.DataContextManager = new TableDataContextManager(baseModel, this.Engine);
        }

        /// <summary>
        /// For every query in the default container, the load options include all associations of
        /// the query's element type, so related entities are loaded with the main rows.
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

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Assigned after the base creates the child controls, so dsDevelopers already exists.
            this.dsDevelopers.QueryName = "ViewActiveEmployees";
        }
    }
}
