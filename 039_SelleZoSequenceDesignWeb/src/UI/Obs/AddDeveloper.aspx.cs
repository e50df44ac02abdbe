/*
 * Code-behind for a page that marks an employee as a developer. On first load it fills the title,
 * label and validator text from resources. On every load it subscribes btnAdd_Click to the master
 * page's add button. The click handler passes the combo box's selected id to
 * ObsService.SetDeveloper and redirects; on failure it registers a JavaScript alert chosen from
 * the exception. CreateChildControls points the combo's data source at the active-employee query,
 * and the data manager gets a context manager that loads every association of each query's element
 * type.
 */
using System;
using System.Text;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    /// <summary>
    /// OBS add developer page
    /// </summary>
    public partial class AddDeveloper : TableAddBasePage
    {
        #region Properties

        /// <summary>
        /// Casts the page's master to TableAddPage, so the page throws InvalidCastException when it
        /// runs under any other master.
        /// </summary>
        public TableAddPage Master
        {
            get
            {
                return (TableAddPage)Page.Master;
            }
        } 

        #endregion

        #region Private classes

        /// <summary>
        /// Context manager whose query providers load extra data. For each query in the model's
        /// default container, every association of that query's element type is added to the
        /// provider's load options.
        /// </summary>
        private class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            protected override IEntityProvider CreateQueryProvider(EntityModel model)
            {
                IEntityProvider provider = base.CreateQueryProvider(model);
                EntityLoadOptions options = provider.LoadOptions;

                foreach (var query in model.DefaultContainer.Queries)
                {
                    foreach (var association in query.ElementType.Associations)
                    {
                        options.Include(association);
                    }
                }
                return provider;
            }
        }

        #endregion

        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                GetPageData();
            }

            // Subscribed on every request, postbacks included, because handlers are not kept
            // between requests. Postback events are raised after Load, so the subscription is in
            // place in time.
            Master.AddButtonClick += new EventHandler<EventArgs>(btnAdd_Click);
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// loads the data for the components of the form
        /// </summary>
        private void GetPageData()
        {
            #region Title Load

            // The title is the add-record label and the table name, joined by a colon and a space.
            lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.Developers);

            lblDeveloper.Text = Resources.RsFieldLabels.Developer;

            #endregion

            #region Validator messages
            rfvDeveloper.ErrorMessage = Resources.RsAlerts.DeveloperEmpty;
            #endregion
        }

        /// <summary>
        /// the btnAdd_Click method is an event handler that retrieves the
        /// developer previously selected by the user and marks the
        /// employee as a developer
        /// </summary>
        /// <param name="sender">the parameter sender is not used</param>
        /// <param name="e">the parameter e is not used</param>
        protected void btnAdd_Click(Object sender, EventArgs e)
        {
            try
            {                
                // With no selection nothing is saved and no redirect happens.
                if (!String.IsNullOrEmpty(cmbDeveloper.SelectedValue))
                {
                    // A non-numeric value makes Int32.Parse throw, which lands in the general
                    // catch and shows the save-failed alert.
                    ObsService.SetDeveloper(Int32.Parse(cmbDeveloper.SelectedValue), true);                    
                    RedirectDataViewPage();
                }
            }
            #region Exception handling
            catch (LicenseException ex)
            {
                // The license exception's message is used as a resource key. The alert text found
                // there gets the lowercased add-operation word as its {0}.
                GenerateErrorMessage(string.Format(Resources.RsAlerts.ResourceManager.GetString(ex.Message), Resources.RsText.AddOperation.ToLower()));
            }
            catch (Exception ex)
            {
                // Any other exception whose message contains UNIQUE, in any letter case, is
                // reported as a duplicate record; everything else is reported as a failed save.
                if (ex.Message.ToUpper().IndexOf("UNIQUE") != -1)
                {
                    GenerateErrorMessage(Resources.RsAlerts.RecordAlreadyExistsInTable);
                }
                else
                {
                    GenerateErrorMessage(Resources.RsAlerts.FailedSaveDataToTable);
                }
            }
            #endregion
        }

        /// <summary>
        /// Supplies the data context manager for the event, built from the entity model of
        /// EntityNamespace with Engine as the service provider. Queries therefore go through
        /// TableDataContextManager.
        /// </summary>
        protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            var service = Engine.GetService<IEntityDataModelService>();
            EntityDataModel model = service.GetDataModel(EntityNamespace);
            e.DataContextManager = new TableDataContextManager(model, Engine);
        }

        /// <summary>
        /// puts together javascript code to generate an alert window telling the user
        /// the record could not be added
        /// </summary>
        /// <param name="Message">message identificator to display in an alert pop-up</param>
        private void GenerateErrorMessage(string Message)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            // The message is JavaScript-encoded before it goes between the double quotes of alert,
            // so quotes or line breaks in resource text cannot end the string.
            sb.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(Message, false));
            sb.Append("//-->\n</script>\n");

            // The block already carries its own script tags, so addScriptTags is false. Because
            // the key under typeof(Page) is fixed, a second registration with that key in one
            // request is ignored.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), "Failed to Add", sb.ToString(), false);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Set after base.CreateChildControls so the developer combo's data source lists the
            // ViewActiveEmployees query.
            dsDevelopers.QueryName = "ViewActiveEmployees";
        }

        /// <summary>
        /// Runs on every request, so the validator message is also set on postbacks, where
        /// GetPageData is skipped.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //Message errors
            rfvDeveloper.ErrorMessage = Resources.RsAlerts.DeveloperEmpty;
        }
        #endregion
    }
}
